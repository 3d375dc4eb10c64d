/*
 * An empty public class with only the default constructor.
 */
namespace City.Common;

public class GarnebexMetaDataSetTool
{
}
