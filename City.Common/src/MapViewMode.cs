/*
 * View modes; ViewMode casts these numbers directly to the native view type.
 */
namespace City.Common
{
	public enum MapViewMode
	{
		Data = 1,
		Any = 3,
		Layout = 2
	}
}
