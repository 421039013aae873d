namespace Interfaces.Dism
{
    /// <summary>
    /// The native session a DISM session wraps.
    /// </summary>
    public interface IDismSessionNative
    {
    }
}
