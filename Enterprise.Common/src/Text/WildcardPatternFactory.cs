using System.Text.RegularExpressions;

namespace Enterprise.Common.Text
{
	/// <summary>
	/// Builds a regular expression for a wildcard mask: '*' stands for any run of characters, '?'
	/// for one character, everything else for itself; the mask must match the whole text.
	/// </summary>
	public static class WildcardPatternFactory
	{
		public static Regex Create(string pattern)
		{
			return Create(pattern, WildcardPatternMatching.IgnoreCase);
		}

		public static Regex Create(string pattern, WildcardPatternMatching matching)
		{
			Guard.CheckNotNull(pattern, "pattern");

			string expression = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			RegexOptions options = RegexOptions.Singleline | RegexOptions.CultureInvariant;
			if (matching == WildcardPatternMatching.IgnoreCase)
			{
				options |= RegexOptions.IgnoreCase;
			}
			return new Regex(expression, options);
		}
	}
}
