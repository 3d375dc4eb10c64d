/*
 * Declares a class with no members beyond an empty public constructor.
 */
namespace City.Common
{
    /// <summary>
    /// City.Common.GarnebexMetaApp类的实现.
    /// </summary>
    public class GarnebexMetaApp
    {
        public GarnebexMetaApp()
        {
        }
    }
}
