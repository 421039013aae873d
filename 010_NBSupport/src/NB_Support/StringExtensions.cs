namespace NB_Support {
	using System;
	
	/// <summary>
	/// String helper extensions.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// A null string gives -1 so it can be told apart from an empty or all-space string, which
		/// gives 0. Only spaces count as separators, so tabs do not split words.
		/// </summary>
		public static int WordCount(this string str)
		{
			if(str==null)
				return -1;
			return SplitRemoveEmptyEntries(str, ' ').Length;
		}
		
        /// <summary>
        /// Indicates whether the string equals the specified string, ignoring case.
        /// </summary>
        /// <param name="str">The string to be analyzed.</param>
        /// <returns>true if both strings are equal ignoring case; otherwise,
        ///     false.</returns>	
		public static bool IgnoreCaseEquals(this string str, string strToCompare)
		{
			if(str==null)
				return false;
			return str.Equals(strToCompare, StringComparison.OrdinalIgnoreCase);
		}
		
		/// <summary>
		/// Summary description of StringExtensions.IgnoreCaseIndexOf. 
		/// reference: https://docs.microsoft.com/en-us/dotnet/api/system.string.indexof
		/// </summary>	
		public static int IgnoreCaseIndexOf(this string str, string strToSearch)
		{
			// A null source gives -1, like "not found". An empty strToSearch gives 0, so it counts
			// as a match.
			if(str==null)
				return -1;
			// Use InvariantCulture when IgnoreCase is specified.
            return str.IndexOf(strToSearch, StringComparison.InvariantCultureIgnoreCase);
		}
		
		
		/// <summary>
		/// Summary description of StringExtensions.SplitRemoveEmptyEntries. 
		/// </summary>	
		public static string[] SplitRemoveEmptyEntries(this string str, params char[] separators)
		{
			if(str==null)
				return new string[]{};
			return str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
		}
		
		/// <summary>
		/// Returns true when the string contains all of the given strings, ignoring case. 
		/// </summary>	
		public static bool IgnoreCaseContains(this string str, string[] strToSearch)
		{
			// This needs every term to match. An empty array gives true, and a term whose search
			// throws makes the whole call throw.
			if(str==null)
				return false;
			
			bool returnVal = true;
			foreach (string strCompare in strToSearch)
			{
				if(IgnoreCaseIndexOf(str, strCompare)<0)
					returnVal = false;
			}	
			return returnVal;
		}
		public static bool IgnoreCaseContains(this string str, string strToSearch)
		{
			if(str==null)
				return false;
			
			if( IgnoreCaseIndexOf(str, strToSearch) >= 0)
				return true;
			return false;
		}
	}
}
