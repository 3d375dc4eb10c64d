/*
 * Declares a class with only an empty public constructor.
 */
namespace City.Common
{
    /// <summary>
    /// City.Common.GarnebexIndexHelper类的实现.
    /// </summary>
    public class GarnebexIndexHelper
    {
        public GarnebexIndexHelper()
        {
        }
    }
}
