/*
 * Architectures an INF can target, with any as 0, the default value.
 */
namespace Interfaces.Core.Inf
{
    public enum InfTargetOsArch
    {
        any, x86, ia64, amd64, arm, arm64
    }
}
