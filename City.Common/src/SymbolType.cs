/*
 * Symbol geometry kinds 1 to 3; no member is 0, the default.
 */
namespace City.Common
{
	public enum SymbolType
	{
		Line = 2,
		Region = 3,
		Point = 1
	}
}
