using System.Globalization;

namespace MvaAppNetFrameworkShared.Services
{
    /// <summary>
    /// The voice activation locale map: the languages voice activation is set up to serve.
    /// </summary>
    public interface IVaLocaleMapService
    {
        bool ContainsLocale(CultureInfo cultureInfo);

        void AddLocale(CultureInfo cultureInfo);
    }
}
