namespace MvaAppNetFrameworkShared.Models
{
    /// <summary>
    /// One driver package as pnputil /enum-drivers lists it.
    /// </summary>
    public class Driver
    {
        public string PublishedName { get; set; }

        public string OriginalName { get; set; }

        public string ProviderName { get; set; }

        public string ClassName { get; set; }

        public string ClassGuid { get; set; }

        public string DriverVersion { get; set; }

        public string SignerName { get; set; }
    }
}
