namespace OmApSvcBroker.Properties
{
    using System.Resources;

    /// <summary>
    /// The toast XML strings of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("OmApSvcBroker.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string Backup_zh_tw
        {
            get { return ResourceManager.GetString("Backup_zh_tw"); }
        }

        internal static string Backup_zh_cn
        {
            get { return ResourceManager.GetString("Backup_zh_cn"); }
        }

        internal static string Backup_ja
        {
            get { return ResourceManager.GetString("Backup_ja"); }
        }

        internal static string Backup_de
        {
            get { return ResourceManager.GetString("Backup_de"); }
        }

        internal static string Backup_fr
        {
            get { return ResourceManager.GetString("Backup_fr"); }
        }

        internal static string Backup_tr
        {
            get { return ResourceManager.GetString("Backup_tr"); }
        }

        internal static string Backup_it
        {
            get { return ResourceManager.GetString("Backup_it"); }
        }

        internal static string Backup_pl
        {
            get { return ResourceManager.GetString("Backup_pl"); }
        }

        internal static string Backup_es
        {
            get { return ResourceManager.GetString("Backup_es"); }
        }

        internal static string Backup_nl
        {
            get { return ResourceManager.GetString("Backup_nl"); }
        }

        internal static string Backup_ko
        {
            get { return ResourceManager.GetString("Backup_ko"); }
        }

        internal static string Backup_pt
        {
            get { return ResourceManager.GetString("Backup_pt"); }
        }

        internal static string Backup_ru
        {
            get { return ResourceManager.GetString("Backup_ru"); }
        }

        internal static string Backup_en_us
        {
            get { return ResourceManager.GetString("Backup_en_us"); }
        }

        internal static string BSMI_XML
        {
            get { return ResourceManager.GetString("BSMI_XML"); }
        }
    }
}
