/*
 * Font library kinds; no member is 0, so the default value names none.
 */
namespace City.Common
{
	public enum FontLibType
	{
		WinTTFLib = 2,
		MapCADLib = 1
	}
}
