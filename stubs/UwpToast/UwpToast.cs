// Stand-in for the UWP toast types of Windows.UI.Notifications, Windows.Data.Xml.Dom and
// Windows.Foundation (Windows SDK contracts, which no served package has), with only the members
// 001_OmApSvcBroker CS/Toast.cs uses. It lets the broker build here; Show writes the toast's texts to
// standard output instead of the Windows action center.
using System;
using System.Linq;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        internal readonly System.Xml.XmlDocument Document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            Document.LoadXml(xml);
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;
    using Windows.Foundation;

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        /// <summary>
        /// Nobody can click a toast here, so handlers are not kept.
        /// </summary>
        public event TypedEventHandler<ToastNotification, object> Activated { add { } remove { } }
    }

    public sealed class ToastDismissedEventArgs
    {
    }

    public static class ToastNotificationManager
    {
        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }

    public sealed class ToastNotifier
    {
        private readonly string applicationId;

        internal ToastNotifier(string applicationId)
        {
            this.applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            Console.WriteLine("[toast " + applicationId + "] " + string.Join(" | ", notification.Content.Document.GetElementsByTagName("text").Cast<System.Xml.XmlNode>().Select(n => n.InnerText)));
        }
    }
}
