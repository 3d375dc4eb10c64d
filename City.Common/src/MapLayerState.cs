/*
 * Layer states numbered 0 to 4; Unknown, as 0, is the default.
 */
namespace City.Common
{
	public enum MapLayerState
	{
		Active = 4,
		Editable = 3,
		Visible = 2,
		Unvisible = 1,
		Unknown = 0
	}
}
