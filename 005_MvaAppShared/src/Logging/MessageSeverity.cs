namespace MvaAppShared.Logging
{
    /// <summary>
    /// Ordinals rise with severity, except SignalDetected, which marks detection events.
    /// </summary>
    public enum MessageSeverity
    {
        Debug,
        Info,
        SignalDetected,
        Warning,
        Error,
        Exception
    }
}
