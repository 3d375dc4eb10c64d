/*
 * Adds nothing to ClassCollection: an AssistData behaves as a plain class collection.
 */
using City;

namespace City.Data
{
    public class AssistData : ClassCollection
    {
    }
}
