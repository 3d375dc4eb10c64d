using System;
using City;

namespace City.Data
{
    /// <summary>
    /// The classes of one data set of the device library, each as a Device.
    /// </summary>
    public class DeviceGroup : FeatureClassCollection
    {
        /// <summary>
        /// Loads the classes of the data set at dsUrl; the name is the URL's last part, the data
        /// set's name.
        /// </summary>
        public void Initalize(string dsUrl)
        {
            Initalize(dsUrl, delegate(IntPtr pCObjectSpace) { return new Device(pCObjectSpace); });
        }
    }
}
