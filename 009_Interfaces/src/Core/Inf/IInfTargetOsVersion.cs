/*
 * The target OS an INF declares: an architecture plus numeric parts that are nullable, so any part
 * can be absent.
 */
namespace Interfaces.Core.Inf
{
    public interface IInfTargetOsVersion
    {
        InfTargetOsArch Architecture { get; }
        int? BuildNumber { get; }
        int? MajorVersion { get; }
        int? MinorVersion { get; }
        int? ProductType { get; }
        int? SuiteMask { get; }
    }
}
