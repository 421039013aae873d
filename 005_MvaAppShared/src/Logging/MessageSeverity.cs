namespace MvaAppShared.Logging
{
    /// <summary>
    /// Ordinals rise with severity, except SignalDetected, which marks detection events, and the
    /// members after Exception, which are appended so that the existing ordinals stay as they are.
    /// </summary>
    public enum MessageSeverity
    {
        Debug,
        Info,
        SignalDetected,
        Warning,
        Error,
        Exception,
        Verbose,
        Raw,
        Critical
    }
}
