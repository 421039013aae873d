/*
 * Shows Windows toast notifications through the WinRT notification API under APP_ID + "!App". The
 * backup toast is shown only when a recovery folder exists under the Windows directory. A registry
 * counter limits it to three successful showings, and its text comes from a resource picked by the
 * UI LCID. Clicking it starts a protocol launch. The BSMI toast is shown only for LCID 1028.
 * Errors from creating or showing either toast are swallowed.
 */
using Microsoft.Win32;
using OmApSvcBroker.CS;
using System;
using System.Diagnostics;
using System.Globalization;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace OmApSvcBroker.CS
{
    class Toast
    {
        public static void ShowBackupToast(string APP_ID)
        {
            string RecoveryPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\RE_DRIVE\RECOVERYCD_ISO";
            int count = 0;
            // Registry.GetValue returns null when the key itself is missing, and the "0" default
            // covers only a missing value; Convert.ToInt32 reads null as 0.
            count = Convert.ToInt32(Registry.GetValue(MainWindow.str__NB_registry, "BackupToast", "0"));
            // count <= 2 lets the values 0, 1 and 2 through. After the third successful showing
            // the stored count is 3 and the toast stops appearing.
            if (count <= 2 && !String.IsNullOrEmpty(APP_ID) && System.IO.Directory.Exists(RecoveryPath)) {
                
                Cfunction.Log("Popup Backup Toast.");
                XmlDocument XmlDoc = new XmlDocument();
                int lcid = CultureInfo.CurrentUICulture.LCID;
                // The LCID is compared as a decimal string. Any LCID not listed falls back to the
                // Backup_en_us resource.
                switch (lcid.ToString())
                {
                    case "1028":
                        XmlDoc.LoadXml(Properties.Resources.Backup_zh_tw);
                        break;
                    case "2052":
                        XmlDoc.LoadXml(Properties.Resources.Backup_zh_cn);
                        break;
                    case "1041":
                        XmlDoc.LoadXml(Properties.Resources.Backup_ja);
                        break;
                    case "1031":
                        XmlDoc.LoadXml(Properties.Resources.Backup_de);
                        break;
                    case "1036":
                        XmlDoc.LoadXml(Properties.Resources.Backup_fr);
                        break;
                    case "1055":
                        XmlDoc.LoadXml(Properties.Resources.Backup_tr);
                        break;
                    case "1040":
                        XmlDoc.LoadXml(Properties.Resources.Backup_it);
                        break;
                    case "1045":
                        XmlDoc.LoadXml(Properties.Resources.Backup_pl);
                        break;
                    case "3082":
                        XmlDoc.LoadXml(Properties.Resources.Backup_es);
                        break;
                    case "1043":
                        XmlDoc.LoadXml(Properties.Resources.Backup_nl);
                        break;
                    case "1042":
                        XmlDoc.LoadXml(Properties.Resources.Backup_ko);
                        break;
                    case "1046":
                        XmlDoc.LoadXml(Properties.Resources.Backup_pt);
                        break;
                    case "1049":
                        XmlDoc.LoadXml(Properties.Resources.Backup_ru);
                        break;
                    default:
                        XmlDoc.LoadXml(Properties.Resources.Backup_en_us);
                        break;
                }

                try
                {
                    ToastNotification toast = new ToastNotification(XmlDoc);
                    // Subscribed before Show so a click on this toast reaches ToastActivated.
                    toast.Activated += ToastActivated;
                    ToastNotificationManager.CreateToastNotifier(APP_ID + "!App").Show(toast);
                    // The counter is bumped only after Show returns. If creating or showing
                    // throws, the count is unchanged and the toast is tried again on the next
                    // call. The value is stored as a string, for example "3" after count 2, and
                    // Convert.ToInt32 parses it back on the next read.
                    Microsoft.Win32.Registry.SetValue(MainWindow.str__NB_registry, "BackupToast", count + 1, RegistryValueKind.String);
                }
                catch { }
                
            }
        }

        private static void ToastActivated(ToastNotification sender, object e)
        {
                // Clicking the toast launches the pelravel-mc protocol with BurnRecovery.
                Process.Start("pelravel-mc:BurnRecovery");
            return;
        }
       

        private static void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs e)
        {
            return;
        }


        /// <summary>
        /// Has no counter, so it shows on every call when the UI LCID is 1028 and APP_ID is
        /// non-empty. XML parse errors from LoadXml are outside the try.
        /// </summary>
        public static void ShowBSMIToast(string APP_ID)
        {
            if (CultureInfo.CurrentUICulture.LCID.ToString() == "1028" && !String.IsNullOrEmpty(APP_ID))
            {
                string strToastXml = Properties.Resources.BSMI_XML;
                XmlDocument XmlDoc = new XmlDocument();

                XmlDoc.LoadXml(strToastXml);
                try {
                    ToastNotification toast = new ToastNotification(XmlDoc);
                    ToastNotificationManager.CreateToastNotifier(APP_ID + "!App").Show(toast);
                }
                catch { }
            }
        }
    }
}
