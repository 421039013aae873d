/*
 * Decides from Windows registry data, and from values a caller may pass in, whether this notebook
 * is supported and which UI platform number it gets. Registry reads go through GetRegValue, which
 * turns a missing key or a failed read into the given default. GetIntelProcessorGeneration derives
 * a generation from the processor name, the BIOS release date, the CPU identifier and the
 * marketing name. IsSupport and GetUiPlatform build on that number together with the enclosure
 * type, the board manufacturer and marketing-name patterns. IsSupportPelravelCenter is a separate
 * check built on the system family, GetCpuType's result and registry overrides.
 */
namespace NB_Support {
	using System;
	using System.ServiceProcess;
	using System.Management;
	using System.Text.RegularExpressions;
	using System.Linq;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;

	/// <summary>
	/// Notebook feature and support checks.
	/// </summary>
	public static partial class Features
	{
		/// <summary>
		/// Manufacturer names
		/// </summary>		
		private static string[] MANUFACTURER_LIST = new string[]{ "SyvaNo International", "PELRAVEL", "SYVANO" };

        /// <summary>
        /// Only IsSupport's failure paths write this field, and nothing clears it. After a true
        /// result it still holds the reason left by an earlier failing call.
        /// </summary>
        public static string Reason_NotSupportDcCcBcBp = "";
        
        // reg_nb_root
        // root registry-----------------------------------------------------------
		const string REG_NB_Root = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\NB";
        /// <summary>
        /// GetIntelProcessorGeneration reads Force_Pass_CPU here as a string.
        /// IsSupportPelravelCenter reads a value of the same name as an int under REG_NB_Root.
        /// </summary>
        const string REG_ForcePassCPU = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\One Dragon Center\NB";

		// reg_bios_key Registry
		const string REG_BIOS = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS";
		
		// CPU Name
		const string REG_CPU = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\CentralProcessor\0";
		
		// root for EnclosureType
		const string REG_HardwareConfig = @"HKEY_LOCAL_MACHINE\SYSTEM\HardwareConfig\Current";
		
		/// <summary>
		/// Registry.GetValue gives null when the key itself is absent and gives defaultValue when
		/// only the value is absent. Both cases, and any exception, come back as defaultValue.
		/// Callers cast the result, so a value stored with another type still throws at their cast.
		/// </summary>
		private static Object GetRegValue(string keyName, string valueName, object defaultValue = null)
		{
			try
			{
				object retVal = Registry.GetValue(keyName, valueName, defaultValue);
                if (retVal == null) return defaultValue;
                return retVal;
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.Message);
			}
            return defaultValue;
		}

        /// <summary>
        /// Maps the model part of an identifier to a generation. The patterns are tried in order,
        /// and -1 is returned when none matches. An empty argument is replaced by the registry
        /// identifier. Matching is a case-insensitive substring test. GetCpuTypeByIdentifier tests
        /// the same model numbers, so both need to change together.
        /// </summary>
        public static int GetCpuGenerationByIdentifier(string Identifier)
        {
            int cpuGen = -1;

            if (string.IsNullOrEmpty(Identifier))
                Identifier = Registry.GetValue(REG_CPU, "Identifier", "").ToString();

            if (!string.IsNullOrEmpty(Identifier)) {
                //Intel® 10th Gen Intel® Mobile CPU
                //Comet Lake H series
                if (Identifier.IgnoreCaseContains(new string[] { "Model 165" })) { cpuGen = 10; } //Intel i7-10870H
                else if (Identifier.IgnoreCaseContains("Model 126") || Identifier.IgnoreCaseContains("Model 125")) { cpuGen = 10; } //Intel 10th IceLake i5 i7 i9

                //Intel® 11th Gen Intel® Mobile CPU Tiger Lake H series and U series
                else if (Identifier.IgnoreCaseContains(new string[] { "Model 140" }) || Identifier.IgnoreCaseContains(new string[] { "Model 141" })) { cpuGen = 11; } //Intel i7-11800H
                else if (Identifier.IgnoreCaseContains(new string[] { "Model 154" }) || Identifier.IgnoreCaseContains(new string[] { "Model 151" })) { cpuGen = 12; } //intel i7-12800H Alder Lake H series and U series
            }
            
            return cpuGen;
        }
        
		
		/// <summary>
		/// Returns firstTreeDigit, not cpuGen; cpuGen only holds the digit that follows the
		/// generation digits. Arguments left empty are read from the registry. The result is -1
		/// when the processor name is empty, or when it fits neither name branch below.
		/// </summary>
		public static int GetIntelProcessorGeneration(string ProcessorName = "", string ModelName = "", string MarketingName = "", string CpuIdentifier = "")
        {
            // The marketing name is read first because the fallback lookups further down reuse it.
            if (string.IsNullOrEmpty(MarketingName))
            {
                try { MarketingName = GetMarketingName(); }
                catch { MarketingName = ""; }
            }

            // Check Force_Pass_CPU
            try
            {
                // This is an override that wins over every other check. A positive integer string
                // is shifted by 9, so "2" returns 11. A value that is not a string fails the cast
                // and is ignored.
                string forceCpuGen = (string)GetRegValue(REG_ForcePassCPU, "Force_Pass_CPU", "");
                int intVal;
                if (!string.IsNullOrEmpty(forceCpuGen) && int.TryParse(forceCpuGen, out intVal) && intVal > 0)
                    return intVal + 9;
            }
            catch { }

            int firstTreeDigit = -1;
            int cpuGen = -1;

            try
            {
                // Check BIOS ReleaseDate
                DateTime biosDate = new DateTime(2012, 8, 1);
                // BIOSReleaseDate is parsed as month/day/year. The default set above is kept if
                // the value is missing, is not three numbers, or is an impossible date that makes
                // the DateTime constructor throw. That default's year is below every year
                // threshold tested later.
                try
                {
                    string[] biosReleaseDate = ((string)GetRegValue(REG_BIOS, "BIOSReleaseDate", "")).SplitRemoveEmptyEntries('/');
                    int m, d, y;
                    if (biosReleaseDate.Length == 3 && int.TryParse(biosReleaseDate[0], out m) && int.TryParse(biosReleaseDate[1], out d) && int.TryParse(biosReleaseDate[2], out y))
                        biosDate = new DateTime(y, m, d);
                }
                catch { }

                string processorName = string.IsNullOrEmpty(ProcessorName) ? (string)GetRegValue(REG_CPU, "ProcessorNameString", "") : ProcessorName;
                if (string.IsNullOrEmpty(processorName)) return firstTreeDigit;

                if (processorName.IgnoreCaseContains("Intel"))
                {
                    // A name containing "0000" skips token parsing. The identifier decides
                    // instead, and any result below 11, including -1, is raised to 10.
                    if (processorName.IgnoreCaseContains(new[] { "0000" }))
                    {
                        int retVal = GetCpuGenerationByIdentifier(CpuIdentifier);
                        return (retVal > 10) ? retVal : 10;
                    }

                    // Check Model.
                    foreach (string each in processorName.SplitRemoveEmptyEntries(' ', '-', '.'))
                    {
                        // Tokens come from splitting on space, hyphen and dot. Two token shapes
                        // take their first two digits as the generation: five leading digits, or
                        // four digits followed by a letter and a digit. For example, "10750H"
                        // gives 10 with cpuGen 7, and "1035G4" gives 10 with cpuGen 3. The loop
                        // stops at the first numeric token, even if parsing it fails.
                        if (Regex.IsMatch(each, @"^\d{5}") || Regex.IsMatch(each, @"^\d{4}[a-zA-Z]\d{1}"))
                        {
                            try
                            {
                                firstTreeDigit = Convert.ToInt32(each.Substring(0, 2));
                                cpuGen = Convert.ToInt32(each.Substring(2, 1));

                                // When the name contains the keyword on this line and the BIOS
                                // year is after 2018, the marketing-name result replaces the two
                                // parsed digits.
                                if (processorName.IgnoreCaseContains("Xeon") && biosDate.Year > 2018)//Xeon marketing name was changed
                                    firstTreeDigit = GetCpuGenByMarketingName(MarketingName, true);
                                break;
                            }
                            catch { break; }
                        }
                        else if (Regex.IsMatch(each, @"^\d{4}"))
                        {
                            try
                            {
                                // When a token has only four leading digits, the first digit is
                                // the generation, so "8750H" gives 8. With the keyword tested
                                // below, the value becomes first digit plus second digit plus 5,
                                // so "2276M" gives 2 + 2 + 5 = 9.
                                firstTreeDigit = Convert.ToInt32(each.Substring(0, 1));
                                cpuGen = Convert.ToInt32(each.Substring(1, 1));
                                if (processorName.IgnoreCaseContains("Xeon"))
                                    firstTreeDigit += cpuGen + 5;
                                break;
                            }
                            catch { break; }
                        }
                    }


                    // Backup processor generation
                    if (firstTreeDigit <= 1)
                        firstTreeDigit = GetCpuGenerationByIdentifier(CpuIdentifier);

                    // Some Intel Processor Names (e.g. i5-1035G4 and i7-1065G7) do not follow rule. Use GetCpuGenByMarketingName() instead.
                    if (firstTreeDigit > 0 && biosDate.Year > 2018 && firstTreeDigit < 8 && !processorName.IgnoreCaseContains("Xeon"))
                    {
                        // This runs for a parsed generation from 1 to 7 with a BIOS year after
                        // 2018. The marketing-name result replaces the parsed value even when that
                        // lookup returns -1.
                        firstTreeDigit = GetCpuGenByMarketingName(MarketingName, true);
                    }
                }
                else if (biosDate.Year > 2018 && processorName.IgnoreCaseContains("AMD"))
                {
                    // This branch runs only for BIOS years after 2018 and starts from 10. The
                    // value becomes 11 when the first digit of the first four-digit token is 3 or
                    // more, so "4800H" gives 11. The exception is a model name containing "14DK"
                    // together with a marketing name starting with "Modern". An empty model name
                    // keeps 10.
                    firstTreeDigit = 10;

                    // Check Model Number
                    int modeNumber = 0;
                    foreach (string each in processorName.SplitRemoveEmptyEntries(' ', '-', '.'))
                    {
                        if (Regex.IsMatch(each, @"^\d{4}"))
                        {
                            int.TryParse(each.Substring(0, 1), out modeNumber);
                            break;
                        }
                    }

                    // Check Model Name
                    string modelName = string.IsNullOrEmpty(ModelName) ? GetModelName() : ModelName;
                    if (!string.IsNullOrEmpty(modelName))
                    {
                        if (!modelName.IgnoreCaseContains("14DK") || MarketingName.IndexOf("Modern") != 0)
                        {
                            if (modeNumber >= 3)
                                firstTreeDigit = 11;
                        }
                    }
                }
            }
            catch { }
            // Any exception raised while parsing is swallowed, and firstTreeDigit is returned as
            // it stood at that moment.
            return firstTreeDigit;
        }
		
		
		/// <summary>
		/// Summary description of Features.GetCpuGenByMarketingName. 
		/// Marketing Names support P M C series
		/// </summary>		
		public static int GetCpuGenByMarketingName(string MktName, bool isIntel=true)
		{
			// Takes a name of at least three tokens whose first token starts with an uppercase P,
			// M or C. The third token, minus its first character, supplies the number, so "Pxx 15
			// A11M" gives 11, or 18 when isIntel is false. Otherwise a name of exactly two or
			// three tokens whose last token starts with digits returns those digits, so "Gxx 9SD"
			// gives 9. Any other shape returns -1.
			int cpuGen = -1;
			try {
                if (string.IsNullOrEmpty(MktName)) {
                    try { MktName = GetMarketingName(); }
                    catch (Exception) { MktName = ""; }

                }
                string[] mktNameArr = MktName.SplitRemoveEmptyEntries(' ', '-', '.');

                if(mktNameArr!=null && mktNameArr.Length >= 2)
				{
					if (mktNameArr[0].StartsWith("P") || mktNameArr[0].StartsWith("M") || mktNameArr[0].StartsWith("C"))
					{
						if(mktNameArr.Length >= 3)
						{
							if (isIntel)
                                return RegexMatched_Int(mktNameArr[2].Remove(0, 1));
                            else
                                return RegexMatched_Int(mktNameArr[2].Remove(0, 1)) + 7;
						}
					}
                    if (mktNameArr.Length == 2 && Regex.IsMatch(mktNameArr[1], @"^\d+"))
                    {
                        return RegexMatched_Int(mktNameArr[1]);
                    }					
                    if (mktNameArr.Length == 3 && Regex.IsMatch(mktNameArr[2], @"^\d+"))
                    {
                        return RegexMatched_Int(mktNameArr[2]);
                    }
				}
			}
			catch {
			}
			return cpuGen;
		}
		
        /// <summary>
        /// Returns the leading digits of input as an int. "11M" gives 11 and "M11" gives -1. A
        /// digit run too large for int also gives -1, because TryParse fails.
        /// </summary>
        internal static int RegexMatched_Int(string input)
        {
            string pattern = @"^\d+";
            Match match = Regex.Match(input, pattern, RegexOptions.IgnoreCase);
            int intVal;
            if (match.Success && int.TryParse(match.Value, out intVal))
                return intVal;
            return -1;
        }


		/// <summary>
		/// GetCpuTypeByIdentifier produces only six of these members plus OtherProcessor.
		/// IsSupportPelravelCenter compares GetCpuType's result against a subset of them.
		/// </summary>
		public enum CPU_CodeName
		{
			AlderLake_S,
			AlderLake_P,
			TigerLake_H,
			TigerLake_U,
			CometLake_H,
			CometLake_U,
			IceLake,
			OtherProcessor,
			AMD_H, AMD_U,
			NewProcessor,
			OldProcessor
		}
		/// <summary>
		/// GetUiPlatform returns these numeric values as plain ints. Errors (-1) is what it returns
		/// when anything inside throws.
		/// </summary>
		private enum UIPlatform
		{
			/// <summary>
			/// Unknown error occured.
			/// </summary>
			Errors = -1,
			DragonCenter = 1,
			CreatorCenter = 2,
			BusinessCenter = 3
		}

		/// <summary>
		/// Checks whether this notebook is supported; on failure the reason is kept in Reason_NotSupportDcCcBcBp.
		/// </summary>
        public static bool IsSupport(int cpuGeneration = -1,
                                        string MktName = "",
                                        byte EnclosureType = 0, 
                                        string Manufacturer = "",
                                        string CpuIdentifier = "")
        {
            // The processor name is read once and reused for the generation lookup and for the
            // keyword test below. GetRegValue already absorbs read errors, so this catch fires
            // only when the value is not a string.
            string processorName = "";
            try { processorName = (string)GetRegValue(REG_CPU, "ProcessorNameString", ""); }
            catch
            {
                Reason_NotSupportDcCcBcBp = "Failed to get ProcessorNameString";
                return false;
            }
            // Only -1 triggers the lookup. Any other value, including 0 or another negative
            // number, is used as given.
            if (cpuGeneration == -1)
            {
                cpuGeneration = GetIntelProcessorGeneration(processorName, "", MktName, CpuIdentifier);
            }

            // Check Marketing Name
            try 
            {
                if (string.IsNullOrEmpty(MktName))
                {
                    MktName = GetMarketingName();
                }
            } 
            catch 
            {
                Reason_NotSupportDcCcBcBp = "Failed to get Marketing Name";
                return false;
            }

            // EnclosureType
            try
            {
                // 0 means read the value from the registry. A missing value reads as 0 and fails
                // the switch. A value not stored as a 32-bit integer fails the cast and is
                // reported as "Failed to get EnclosureType".
                if (EnclosureType == 0)
                {
                    EnclosureType = (byte)(int)GetRegValue(REG_HardwareConfig, "EnclosureType", 0);
                }
                // Only 10 and 31 pass, and the reason text shows a rejected value in decimal.
                switch (EnclosureType)
                {
                    case 31:// 0x1F
                    case 10:
                        break;
                    default:
                        Reason_NotSupportDcCcBcBp = string.Format("EnclosureType == {0}, should be 0x0A or 0x1F", EnclosureType);
                        return false;
                }
            }
            catch
            {
                Reason_NotSupportDcCcBcBp = "Failed to get EnclosureType";
                return false;
            }

            // Manufacturer
            try
            {
                if (string.IsNullOrEmpty(Manufacturer))
                {
                    Manufacturer = (string)GetRegValue(REG_HardwareConfig, "BaseBoardManufacturer", "");
                }
                // Passes when the manufacturer string contains any list entry, ignoring case, so
                // extra text around an entry is accepted. An empty string contains no entry and
                // fails.
                if (!MANUFACTURER_LIST.Any(Manufacturer.IgnoreCaseContains))
                {
                    Reason_NotSupportDcCcBcBp = "Manufacturer = " + Manufacturer + " is not in the list {" + string.Join(" ; ", MANUFACTURER_LIST) + "}";
                    return false;
                }
            }
            catch
            {
                Reason_NotSupportDcCcBcBp = "Failed to get Manufacturer";
                return false;
            }

            // Xeon mobile processors
            if (processorName.IgnoreCaseContains(new string[] { "Xeon", "E-2276M" })
                || processorName.IgnoreCaseContains(new string[] { "Xeon", "E-2286M" }))
                return true;

            // Gen 10th Later
            if (cpuGeneration >= 10)
                return true;
            
            // Gen 8, 9            
            if (MktName.StartsWith("W") || MktName.StartsWith("V"))
            {
                // Names starting with an uppercase W or V need generation 9 or later and none of
                // the listed substrings. Names starting with P need generation 8 or later and none
                // of their own listed substrings. Failing here does not reject the name; the
                // checks below still run.
                if (cpuGeneration >= 9 && !MktName.Contains("Vortex W25 9SM")
                    && !MktName.Contains("Vortex W25 9SL")
                    && !MktName.Contains("Vortex W25 9SK")
                    && !MktName.Contains("WT75 9SM")
                    && !MktName.Contains("WT75 9SL")
                    && !MktName.Contains("WT75 9SK")) // W25 9th Core is not supported
                    return true;
            }
            else if (MktName.StartsWith("P") && cpuGeneration >= 8 && !MktName.Contains("PS42 8RB") && !MktName.Contains("PS42 8M") && !MktName.Contains("PS42 Modern 8RC"))
            { // PS42 8th is not supported
                return true;
            }

            // any exceptional case (add from DC install Path's NB.dat file)
            string instalDirPath = "";
            string nbDataFilePath = "";
            try
            {
                // The install folder comes from the WorkDir value, or from the entry program's
                // folder when that key or value is absent. The exception list is read from
                // Data\NB.dat inside it.
                Object regObj = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\PELRAVEL\One Dragon Center\Component\SDK", "WorkDir", null);
                if (regObj == null)
                {
                    instalDirPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                }
                else
                {
                    instalDirPath = regObj.ToString();
                }

                nbDataFilePath = Path.Combine(instalDirPath, "Data", "NB.dat");

                if (File.Exists(nbDataFilePath))
                {
                    // The file is split on any line-break style. A line passes when it is not
                    // blank, contains no "//" anywhere, and equals the marketing name, ignoring
                    // case. The comparison uses the untrimmed line, so surrounding spaces prevent
                    // a match. Read errors are swallowed and the checks below still run.
                    foreach (string aline in File.ReadAllText(nbDataFilePath).Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!string.IsNullOrEmpty(aline.Trim()) && aline.Trim().IndexOf("//") < 0 && MktName.IgnoreCaseEquals(aline))
                            return true;
                    }
                }

            }
            catch { }

            // GP65, GL65
            if (MktName.IgnoreCaseContains(new string[] { "GL65", "Leopard" }))
            {
                // These branches form one else-if chain. Only the first pair whose two words both
                // occur in the name is examined, and if none of its suffixes match, the method
                // goes straight to the final failure without trying later pairs. Suffixes are
                // substring tests, so each one also accepts longer codes that contain it.
                if (MktName.IgnoreCaseContains("9SCSK") || MktName.IgnoreCaseContains("9SCSR") ||
                    MktName.IgnoreCaseContains("9SCXK") || MktName.IgnoreCaseContains("9SCXR") ||
                    MktName.IgnoreCaseContains("9SDK") || MktName.IgnoreCaseContains("9SEK") ||
                    MktName.IgnoreCaseContains("9SFK") || MktName.IgnoreCaseContains("9SFSK") || MktName.IgnoreCaseContains("9SFSR") || MktName.IgnoreCaseContains("9SFR") ||
                    MktName.IgnoreCaseContains("9SER") || MktName.IgnoreCaseContains("9SDR"))
                    return true;
            }
            else if (MktName.IgnoreCaseContains(new string[] { "GP65", "Leopard" }))
            {
                // Here "9SF", "9SE" and "9SD" also accept names holding longer codes that begin
                // with them, such as "9SFK".
                if (MktName.IgnoreCaseContains("9SCSK") || MktName.IgnoreCaseContains("9SCSR") ||
                    MktName.IgnoreCaseContains("9SCXK") || MktName.IgnoreCaseContains("9SCXR") ||
                    MktName.IgnoreCaseContains("9SDK") || MktName.IgnoreCaseContains("9SEK") ||
                    MktName.IgnoreCaseContains("9SFK") || MktName.IgnoreCaseContains("9SFSK") || MktName.IgnoreCaseContains("9SFS") || MktName.IgnoreCaseContains("9SFSR") || MktName.IgnoreCaseContains("9SF") || MktName.IgnoreCaseContains("9SFR") || MktName.IgnoreCaseContains("9SE") || MktName.IgnoreCaseContains("9SER") || MktName.IgnoreCaseContains("9SD") || MktName.IgnoreCaseContains("9SDR"))
                    return true;
            }
            else if (MktName.IgnoreCaseContains(new string[] { "GL75", "Leopard" }))
            {
                if (MktName.IgnoreCaseContains("9SCSK") || MktName.IgnoreCaseContains("9SCSR") ||
                    MktName.IgnoreCaseContains("9SCXK") || MktName.IgnoreCaseContains("9SCXR") ||
                    MktName.IgnoreCaseContains("9SDK") || MktName.IgnoreCaseContains("9SEK") ||
                    MktName.IgnoreCaseContains("9SFK") || MktName.IgnoreCaseContains("9SFSK") || MktName.IgnoreCaseContains("9SFSR") || MktName.IgnoreCaseContains("9SFR") ||
                    MktName.IgnoreCaseContains("9SER") || MktName.IgnoreCaseContains("9SDR"))
                    return true;
            }
            else if (MktName.IgnoreCaseContains(new string[] { "GP75", "Leopard" }))
            {
                if (MktName.IgnoreCaseContains("9SCSK") || MktName.IgnoreCaseContains("9SCSR") ||
                    MktName.IgnoreCaseContains("9SCXK") || MktName.IgnoreCaseContains("9SCXR") ||
                    MktName.IgnoreCaseContains("9SDK") || MktName.IgnoreCaseContains("9SEK") ||
                    MktName.IgnoreCaseContains("9SFK") || MktName.IgnoreCaseContains("9SFSK") || MktName.IgnoreCaseContains("9SFSR") || MktName.IgnoreCaseContains("9SFR") ||
                    MktName.IgnoreCaseContains("9SER") || MktName.IgnoreCaseContains("9SDR"))
                    return true;
            }

            // GF series
            else if (MktName.IgnoreCaseContains(new string[] { "GF63", "Thin" }))
            {
                if (MktName.IgnoreCaseContains("9SCS") || MktName.IgnoreCaseContains("9SCSR") ||
                    MktName.IgnoreCaseContains("9SCX") || MktName.IgnoreCaseContains("9SCXR"))
                    return true;
            }
            else if (MktName.IgnoreCaseContains(new string[] { "GF75", "Thin" }))
            {
                if (MktName.IgnoreCaseContains("9SCS") || MktName.IgnoreCaseContains("9SCSR") ||
                    MktName.IgnoreCaseContains("9SCSK") || MktName.IgnoreCaseContains("9SCX") ||
                    MktName.IgnoreCaseContains("9SCXR") || MktName.IgnoreCaseContains("9SCXK"))
                    return true;
            }
            else if (MktName.IgnoreCaseContains(new string[] { "GF65", "Thin" }))
            {
                // This pair passes only with "9SEX" present, which also covers "9SEXR".
                if (MktName.IgnoreCaseContains("9SEX") || MktName.IgnoreCaseContains("9SEXR"))
                    return true;
            }

            // Reached when no rule matched. The generation shown is the value after any lookup, so
            // it can itself be -1.
            Reason_NotSupportDcCcBcBp = string.Format("CPU gen={0} and no matched criteria.", cpuGeneration);
            return false;
        }
		/// <summary>
		/// A negative generation or an empty name is looked up first. A generation of 10 or less,
		/// including an unresolved -1, only separates gaming names from the rest. Generation 11
		/// tests name prefixes in order. Generation 12 and above always give CreatorCenter.
		/// </summary>
		public static int GetUiPlatform(int cpuGeneration = -1, string marketingName = "")
		{
			try {
				if (cpuGeneration < 0) 
					cpuGeneration = GetIntelProcessorGeneration();

				if (string.IsNullOrEmpty(marketingName))
					marketingName = GetMarketingName();

				//CPU Gen 10th or before
				if (cpuGeneration <= 10)
				{
					if (IsGamingNB_MarketingName(marketingName))
						return (int)UIPlatform.DragonCenter;
					return (int)UIPlatform.CreatorCenter;
				}
				else if (cpuGeneration == 11)
				{
					// Prefix tests compare IgnoreCaseIndexOf with 0, so they ignore case. The two
					// Modern names below must equal the whole marketing name.
					if (marketingName.IgnoreCaseIndexOf("Summit") == 0 || marketingName.IgnoreCaseIndexOf("Prestige") == 0)
						return (int)UIPlatform.BusinessCenter;
					//Modern 14 B4M, B4MW
					else if (marketingName.IgnoreCaseIndexOf("Modern") == 0)
					{
						if (marketingName.IgnoreCaseEquals("Modern 14 B4M") || marketingName.IgnoreCaseEquals("Modern 14 B4MW"))
							return (int)UIPlatform.CreatorCenter;
						return (int)UIPlatform.BusinessCenter;
					}
					//Creator
					else if (marketingName.IgnoreCaseIndexOf("Creator") == 0 || marketingName.IgnoreCaseIndexOf("W") == 0 )
						return (int)UIPlatform.CreatorCenter;
					// Names not caught by the prefixes above fall back to the same gaming test
					// used for older generations, defaulting to CreatorCenter.
					if (IsGamingNB_MarketingName(marketingName))
						return (int)UIPlatform.DragonCenter;
					return (int)UIPlatform.CreatorCenter;
				}
				else
				{ //not execute here generally
					return (int)UIPlatform.CreatorCenter;
				}
			}
			catch (Exception) {
				return (int)UIPlatform.Errors;
			}
		}
		
		/// <summary>
		/// A name counts as gaming when it starts with A, B, G or St, ignoring case, or contains
		/// either phrase anywhere. A null or empty name is never gaming.
		/// </summary>
		public static bool IsGamingNB_MarketingName(string marketingName)
		{
			if (!string.IsNullOrEmpty(marketingName))
			{
				if (marketingName.IgnoreCaseIndexOf("A") == 0 || marketingName.IgnoreCaseIndexOf("B") == 0 || marketingName.IgnoreCaseIndexOf("G") == 0 || marketingName.IgnoreCaseIndexOf("St") == 0
                    || marketingName.IgnoreCaseContains("Vortex G") || marketingName.IgnoreCaseContains("VR ONE"))
					return true;
			}
			
			return false;
		}
		
		
		/// <summary>
		/// An absent value gives an empty string. A non-string value makes the cast throw, which
		/// IsSupport catches and reports.
		/// </summary>
		public static string GetMarketingName()
		{
			return (string)GetRegValue(REG_BIOS, "SystemProductName", "");
		}

		/// <summary>
		/// GetIntelProcessorGeneration's second branch uses this when no model name is passed in.
		/// </summary>
		public static string GetModelName()
		{
			return (string)GetRegValue(REG_BIOS, "BaseBoardProduct", "");
		}

		/// <summary>
		/// Joins the Name of every Win32_VideoController row with Environment.NewLine. No rows, or
		/// a ManagementException, gives an empty string. Exceptions of other types are not caught
		/// here.
		/// </summary>
		public static string GetVideoControllerName()
		{
			string mediaDeviceName_lower = "";
			try{
				using (ManagementObjectSearcher mdiaDeviceSearcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT Name FROM Win32_VideoController")) //posibility a list
				{
					foreach (ManagementObject mo in mdiaDeviceSearcher.Get())
					{
						if (!string.IsNullOrEmpty(mediaDeviceName_lower))
							mediaDeviceName_lower += System.Environment.NewLine;
						mediaDeviceName_lower += Convert.ToString(mo["Name"]);
					}
				}
			}
			catch (ManagementException e)
			{
				Console.WriteLine("An error occurred while querying for WMI data: " + e.Message);
			}
			return mediaDeviceName_lower;			
		}
		
		/// <summary>
		/// Checks run in the order shown and the first substring hit wins. An empty or unmatched
		/// identifier gives OtherProcessor.
		/// </summary>
		public static CPU_CodeName GetCpuTypeByIdentifier(string CpuIdentifier = "")
		{
            string id;
            id = string.IsNullOrEmpty(CpuIdentifier) ? ((string)GetRegValue(REG_CPU, "Identifier", "")) : CpuIdentifier;
            if (!string.IsNullOrEmpty(id))
			{
				if (id.IgnoreCaseContains("Model 151"))
				{
					return CPU_CodeName.AlderLake_S;
				}
				// New Model 154= Intel 12th Alder Lake H series Family 6 Model 154 Intel® Core™ i7-12800H 
				if (id.IgnoreCaseContains("Model 154"))
				{
					return CPU_CodeName.AlderLake_P;
				}

				if (id.IgnoreCaseContains("Model 141"))
				{
					return CPU_CodeName.TigerLake_H;
				}
				
				if (id.IgnoreCaseContains("Model 140"))
				{
					return CPU_CodeName.TigerLake_U;
				}
				
				// Intel(R) 10th Intel(R) Mobile CPU Comet Lake H series i7-10870H Family 6 Model 165
				if (id.IgnoreCaseContains("Model 165"))
				{
					return CPU_CodeName.CometLake_H;
				}				

				// Intel(R) 10th Ice Lake Family 6 Model 126 / Model 125
				if (id.IgnoreCaseContains("Model 126") || id.IgnoreCaseContains("Model 125"))
				{
					return CPU_CodeName.IceLake;
				}
                return CPU_CodeName.OtherProcessor;
			}
            return CPU_CodeName.OtherProcessor;
        }

		/// <summary>
		/// Passes an empty CPU identifier on to the full overload.
		/// </summary>
		public static bool IsSupportPelravelCenter(string ProcessorName = "", string ModelName = "", string MarketingName = "", string SystemFamily = "")
		{
			return IsSupportPelravelCenter(ProcessorName, ModelName, MarketingName, SystemFamily, "");
		}
		
		public static bool IsSupportPelravelCenter(string ProcessorName, string ModelName, string MarketingName, string SystemFamily, string CpuIdentifier)
		{
			// Check System Family
            SystemFamily = string.IsNullOrEmpty(SystemFamily) ? ((string)GetRegValue(REG_BIOS, "SystemFamily", "")) : SystemFamily;


            // The family test is a case-sensitive prefix match on A, B, G, D or "St", and a
            // missing family reads as empty and fails. It gates the GetCpuType path and the
            // Force_Pass_CPU path, but not the ForcePassPelravelCenterCheck override.
            bool systemFamilyMatched = Regex.IsMatch(SystemFamily, "^[ABGD]") || Regex.IsMatch(SystemFamily, "^St");

			string processorName = string.IsNullOrEmpty(ProcessorName) ? ((string)GetRegValue(REG_CPU, "ProcessorNameString", "")) : ProcessorName;
			
            // Unlike in IsSupport, the enclosure type is always read from the registry here. Any
            // value other than 10 or 31, including a missing value read as 0, returns false.
            int enclosureType = (int)GetRegValue(REG_HardwareConfig, "EnclosureType", 0);
			
			
			switch(enclosureType)
			{
				case 10:
				case 31:
						// Check Manufature
						string manufacture = (string)GetRegValue(REG_HardwareConfig, "BaseBoardManufacturer", "");
						if (string.IsNullOrEmpty(manufacture)) return false;
						// Uses the same case-insensitive contains test against the manufacturer
						// list as IsSupport; an empty manufacturer is rejected first.
						if (!MANUFACTURER_LIST.Any(manufacture.IgnoreCaseContains)) return false;
						
						// check new generation
						CPU_CodeName cpuArch = GetCpuType(processorName, CpuIdentifier);
						// One of the listed types together with a matching family returns true.
						// Otherwise the registry overrides below are tried.
						if (cpuArch == CPU_CodeName.TigerLake_H ||
						    cpuArch == CPU_CodeName.TigerLake_U || 
						    cpuArch == CPU_CodeName.AMD_H || 
						    cpuArch == CPU_CodeName.AlderLake_P || 
						    cpuArch == CPU_CodeName.AlderLake_S || 
						    cpuArch == CPU_CodeName.NewProcessor)
						{
							if (systemFamilyMatched)
								return true;	
						}

                        // Force Pass: ForcePassPelravelCenterCheck
                        try
                        {
                            // Any value of 1 or more passes outright, without the family check. A
                            // missing value reads as -1. A value that is not an int fails the
                            // cast, is printed and is ignored.
                            int forcePassPelravelCenterCheck = (int)GetRegValue(REG_NB_Root, "ForcePassPelravelCenterCheck", -1);

                            if (forcePassPelravelCenterCheck >= 1)
                                return true;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        int forcePassCpuGen = -1;                       
                        // Force Pass: Force_Pass_CPU
                        try
                        {
                            // The stored number is shifted by 9. A value of 2 gives 11, which
                            // passes only with a matching family. A value of 1 gives 10 and
                            // returns false at once.
                            int forceCpuGen = (int)GetRegValue(REG_NB_Root, "Force_Pass_CPU", -1);
                            
                            if (forceCpuGen > 0)
                            {
                                forcePassCpuGen = forceCpuGen + 9;
                                Console.WriteLine("might return false, according to cpuGen=" + forcePassCpuGen);
                                if (forcePassCpuGen > 10)
                                {
                                    if (systemFamilyMatched)
                                        return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }

                        Console.WriteLine("return false at the end");
                        // Reached when no override applies, or when a forced generation above 10
                        // meets a family that does not match.
                        return false;
			}
            return false;
		}
	}
}
