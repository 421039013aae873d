/*
 * Sets the thread's UI culture and checks which resource dictionary name C_Localization picks,
 * restoring the culture afterwards.
 */
using System.Globalization;
using System.Threading;
using UC_Dynamic;
using Xunit;

namespace Pelravel.Tests.APIDynamic
{
    public class LocalizationTests
    {
        /// <summary>
        /// zh-Hant shares zh-TW's dictionary, pt-BR and de-DE fall to their neutral language, and
        /// sv-SE, with no row of its own, falls back to en-US.
        /// </summary>
        [Theory]
        [InlineData("zh-TW", "Resource_zh-TW")]
        [InlineData("zh-Hant", "Resource_zh-TW")]
        [InlineData("zh-CN", "Resource_zh-CN")]
        [InlineData("pt-BR", "Resource_pt")]
        [InlineData("de-DE", "Resource_de")]
        [InlineData("sv-SE", "Resource_en-US")]
        public void UiCultureChoosesTheLanguageDictionary(string culture, string expected)
        {
            // Saved so the thread's culture is restored for later tests even if the assertion
            // throws.
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                Assert.Equal(expected, C_Localization.GetCurrentUILanguageResourceName());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
