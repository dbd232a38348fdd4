/*
 * Selects case-insensitive or case-sensitive wildcard matching; IgnoreCase is the zero default.
 */
namespace Enterprise.Common.Text
{
	public enum WildcardPatternMatching
	{
		IgnoreCase,
		CaseSensitive
	}
}
