using System.Windows;
using System.Windows.Controls;

namespace SetupRST.Views
{
    /// <summary>
    /// Lets the license HTML be bound to a WebBrowser, which only takes it through NavigateToString.
    /// </summary>
    public static class WebBrowserHtml
    {
        /// <summary>
        /// The callback runs only when the value changes, so setting the same string again does not
        /// reload the page.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached(
            "Html", typeof(string), typeof(WebBrowserHtml), new PropertyMetadata(null, OnHtmlChanged));

        public static string GetHtml(DependencyObject element)
        {
            return (string)element.GetValue(HtmlProperty);
        }

        public static void SetHtml(DependencyObject element, string value)
        {
            element.SetValue(HtmlProperty, value);
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Null, or a target that is not a WebBrowser, is ignored, so the page shown before
            // stays.
            if (d is WebBrowser browser && e.NewValue is string html)
            {
                browser.NavigateToString(html);
            }
        }
    }
}
