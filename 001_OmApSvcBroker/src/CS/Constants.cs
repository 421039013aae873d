namespace OmApSvcBroker.CS
{
    public static class Constants
    {
        public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        public const int __WM_POWERBROADCAST__ = 0x0218;
        public const int PBT_APMSUSPEND = 0x0004;
        public const int PBT_APMRESUMESUSPEND = 0x0007;
        /// <summary>
        /// WM_APP + 1: another process closes the broker by sending this message to its window.
        /// </summary>
        public const int __WM_SENDER_CloseWindow__ = 0x8000 + 1;
    }
}
