/*
 * Label geometry kinds; Unknown, as 0, is the enum's default value.
 */
namespace City.Common
{
	public enum DynamicLabelType
	{
		Line = 2,
		Unknown = 0,
		Polygon = 3,
		Point = 1
	}
}
