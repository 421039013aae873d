/*
 * Toggles the touch keyboard. If no TabTip process is running, it starts TabTip.exe from a fixed
 * path and returns without toggling. Otherwise it creates a UIHostNoLaunch COM object, casts it to
 * ITipInvocation and calls Toggle with the desktop window handle.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace OmApSvcBroker.CS
{
    partial class TabTip
    {
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("37c994e7-432b-4834-a2f7-dce1f13b834b")]
        interface ITipInvocation
        {
            void Toggle(IntPtr hwnd);
        }

        public static void ShowHideTapTip()
        {
            if (Process.GetProcessesByName("TabTip").Length == 0)
            {
                string fileName = @"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe";

                // The using disposes only the Process wrapper; the started program keeps running.
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = fileName;
                    process.Start();
                }

                return;
            }

            var uiHostNoLaunch = new UIHostNoLaunch();
            try
            {
                var tipInvocation = (ITipInvocation)uiHostNoLaunch;
                tipInvocation.Toggle(NativeMethods.GetDesktopWindow());
            }
            catch (Exception ex)
            {
                NativeMethods.OutputDebugString(ex.ToString());
            }
            finally
            {
                // In finally so the COM object is released even when the cast or Toggle throws.
                Marshal.ReleaseComObject(uiHostNoLaunch);
            }
        }
    }
}
