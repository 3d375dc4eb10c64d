/*
 * Overlay operation kinds with gaps in their codes; Union, as 0, is the default.
 */
namespace City.Common
{
	public enum OverLayerType
	{
		Symdiff = 6,
		Initer = 1,
		Union = 0
	}
}
