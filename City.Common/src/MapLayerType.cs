/*
 * Layer kinds with sparse codes; Unknown, as 0, is the default value.
 */
namespace City.Common
{
	public enum MapLayerType
	{
		Map = 1,
		SFeatureLayer = 30,
		AnnotationLayer = 5,
		FeatureLayer = 3,
		GroupLayer = 2,
		RasterLayer = 25,
		GeometryNetLayer = 22,
		ObjectLayer = 4,
		Unknown = 0
	}
}
