/*
 * The kinds of version change, with Unknown as 0, the default.
 */
namespace Interfaces.SetupProcedures
{
    public enum VersionChange { Unknown, Upgrade, Downgrade, Clean }

}
