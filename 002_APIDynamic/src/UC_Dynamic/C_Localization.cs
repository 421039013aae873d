/*
 * Maps the current UI culture to the name of a localized resource dictionary and switches a WPF
 * element's merged dictionary to it. The result of GetCurrentUILanguageResourceName is meant to be
 * passed as the first argument of ChangeToSelectedLanguage.
 */
using System;
using System.Globalization;
using System.Windows;

namespace UC_Dynamic
{
    public static class C_Localization
    {
        public static string GetCurrentUILanguageResourceName()
        {
            int nLCID = CultureInfo.CurrentUICulture.LCID;
            // For example, "zh-Hant-TW" splits into ["zh","Hant","TW"], and the invariant
            // culture's empty name splits into [""], which falls to the default case.
            string[] culture = CultureInfo.CurrentUICulture.Name.Split('-');

            // This is the fallback for every language not listed below.
            string strLanguageResourcename = "Resource_en-US";
            if (null == culture || culture.Length < 1)
            {
                return strLanguageResourcename;
            }

            switch (culture[0])
            {
                // A bare "zh" with no second part assigns nothing and keeps the English name.
                // Examples: "zh-HK" gives zh-TW, while "zh-Hans" or "zh-SG" gives zh-CN.
                case "zh":
                    {
                        if (culture.Length > 1)
                        {
                            if (culture[1] == "TW" || culture[1] == "Hant" || culture[1] == "HK" ||
                               culture[1] == "MO" || culture[1] == "CHT")
                            {
                                strLanguageResourcename = "Resource_zh-TW";
                            }
                            else
                            {
                                strLanguageResourcename = "Resource_zh-CN";
                            }
                        }
                    }
                    break;

                case "de":
                case "es":
                case "fr":
                case "it":
                case "ja":
                case "ko":
                case "nl":
                case "pl":
                case "pt":
                case "tr":
                case "ru":
                    {
                        // Only the language part is used, so "fr-CA" and "fr-FR" both give
                        // "Resource_fr".
                        strLanguageResourcename = "Resource_" + culture[0];
                    }

                    break;

                default:
                    break;
            }
            return strLanguageResourcename;
        }

        /// <summary>
        /// Only a dictionary whose Source still contains the English name is rewritten. Once it has
        /// been switched, later calls find no match and change nothing. Example:
        /// "Resource_en-US.xaml" with "Resource_fr" becomes "Resource_fr.xaml".
        /// </summary>
        public static void ChangeToSelectedLanguage(string LanguageResourceName, System.Windows.FrameworkElement frameworkElement)
        {
            string strDefaultLanguageResourcename = "Resource_en-US";
            try
            {
                // The merged dictionary that holds the default English file is pointed at the
                // chosen file.
                foreach (ResourceDictionary element in frameworkElement.Resources.MergedDictionaries)
                {
                    //load default language resource if current lanuage is not support
                    if (element.Source.OriginalString.Contains(strDefaultLanguageResourcename))
                    {
                        // The original path is kept so the dictionary can be pointed back at
                        // English if loading the new one throws.
                        string strTemp = element.Source.OriginalString;
                        try
                        {
                            element.Source = new Uri(strTemp.Replace(strDefaultLanguageResourcename, LanguageResourceName), UriKind.RelativeOrAbsolute);
                        }
                        catch (Exception)
                        {
                            element.Source = new Uri(strTemp, UriKind.RelativeOrAbsolute);
                        }
                        // Only the first matching dictionary is changed.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any other error, such as a merged dictionary with a null Source, is logged here,
                // and the current strings stay in place.
                Console.WriteLine("Change language failed. " + e.Message);
            }
        }
    }
}
