/*
 * Loads one data set's classes as plain SpaceClass objects, cached per data set URL in the shared
 * ClassCollection._dicDatabase, so each URL is loaded once until Reload is called.
 */
using System.Collections.Generic;

namespace City.Data
{
    public partial class TopographicMap : FeatureClassCollection
    {

        #region Special process
        public static TopographicMap GetInstance(string dsUrl)
        {
            if (ClassCollection._dicDatabase == null)

                ClassCollection._dicDatabase = new Dictionary<string, ClassCollection>();

            TopographicMap tmpTopographicMap = null;
            ClassCollection tmpClassCollection = null;
            ClassCollection._dicDatabase.TryGetValue(dsUrl, out tmpClassCollection);
            // An entry of another collection type under the same URL makes the cast throw.
            tmpTopographicMap = (TopographicMap)tmpClassCollection;
            if (tmpTopographicMap == null)
            {
                tmpTopographicMap = new TopographicMap();
                tmpTopographicMap.Initalize(dsUrl);
                ClassCollection._dicDatabase.Add(dsUrl, tmpTopographicMap);
            }
            return tmpTopographicMap;
        }
        #endregion

        public override void Reload()
        {
            // Does nothing before the first Initalize; afterwards it reloads from the same URL.
            if (string.IsNullOrEmpty(_dsUrl))
                return;
            Initalize(_dsUrl);
        }

        /// <summary>
        /// Loads the classes of the data set at dsUrl; the name is the URL's last part, the data
        /// set's name.
        /// </summary>
        public void Initalize(string dsUrl)
        {
            // The null converter makes each class a plain SpaceClass.
            Initalize(dsUrl, null);
        }
    }
}
