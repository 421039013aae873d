namespace NB_Support {
	using System.Text.RegularExpressions;

	public static partial class Features
	{
		/// <summary>
		/// Intel parts come from the identifier table; other Intel parts are NewProcessor above
		/// generation 12 and OldProcessor at 10 or below. AMD parts go by the name's suffix.
		/// </summary>
		public static CPU_CodeName GetCpuType(string processorName, string CpuIdentifier)
		{
			if (string.IsNullOrEmpty(processorName))
				processorName = (string)GetRegValue(REG_CPU, "ProcessorNameString", "");

			if (processorName.IgnoreCaseContains("AMD"))
			{
				if (Regex.IsMatch(processorName, @"\d{4}(H|HS|HX)\b", RegexOptions.IgnoreCase))
					return CPU_CodeName.AMD_H;
				if (Regex.IsMatch(processorName, @"\d{4}U\b", RegexOptions.IgnoreCase))
					return CPU_CodeName.AMD_U;
				return CPU_CodeName.OtherProcessor;
			}

			CPU_CodeName cpuType = GetCpuTypeByIdentifier(CpuIdentifier);
			if (cpuType != CPU_CodeName.OtherProcessor || !processorName.IgnoreCaseContains("Intel"))
				return cpuType;

			int cpuGen = GetIntelProcessorGeneration(processorName, "", "", CpuIdentifier);
			if (cpuGen > 12)
				return CPU_CodeName.NewProcessor;
			if (cpuGen > 0 && cpuGen <= 10)
				return CPU_CodeName.OldProcessor;
			return CPU_CodeName.OtherProcessor;
		}
	}
}
