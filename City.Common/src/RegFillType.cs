/*
 * Region fill modes from -1 to 2; FillRegOnly, as 0, is the default.
 */
namespace City.Common
{
	public enum RegFillType
	{
		Both = 2,
		DrawLineOnly = 1,
		FillRegOnly = 0,
		Unknown = -1
	}
}
