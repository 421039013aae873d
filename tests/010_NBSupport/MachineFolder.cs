using System;
using System.IO;
using System.Linq;

namespace Pelravel.Tests
{
    /// <summary>
    /// A private copy of the simulated notebook for one test: PELRAVEL_MACHINE names it (for the
    /// managed and the native stand-ins) until Dispose, which restores the variable and deletes it.
    /// </summary>
    public sealed class MachineFolder : IDisposable
    {
        const string VARIABLE = "PELRAVEL_MACHINE";
        readonly string previous = Environment.GetEnvironmentVariable(VARIABLE);

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "pelravel-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public MachineFolder()
        {
            foreach (string file in Directory.GetFiles(previous, "*", SearchOption.AllDirectories).Where(f => !Path.GetFileName(f).StartsWith("pipe.")))
            {
                string target = Path.Combine(Folder, file.Substring(previous.Length).TrimStart('/'));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Environment.SetEnvironmentVariable(VARIABLE, Folder);
        }

        /// <summary>The EC RAM image, ec.bin.</summary>
        public byte[] Ec
        {
            get { return File.ReadAllBytes(Path.Combine(Folder, "ec.bin")); }
            set { File.WriteAllBytes(Path.Combine(Folder, "ec.bin"), value); }
        }

        /// <summary>A WMI class file, e.g. Table("root/wmi", "PELRAVEL_Software").</summary>
        public string Table(string nameSpace, string className)
        {
            return Path.Combine(Folder, "wmi", nameSpace, className + ".tsv");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(VARIABLE, previous);
            Directory.Delete(Folder, true);
        }
    }
}
