using System.Collections.Generic;
using City;

namespace City.Data
{
    public class DeviceLibManager
    {

        #region Special process
        protected static string _gdbUrl = "GDBP://MapGISLocal/CIVDEVICELIB";
      
        /// <summary>
        /// Always returns null as written, and DeviceGroups is always null too.
        /// </summary>
        public static DeviceLibManager GetInstance()
        {
                return null;
        }
        #endregion
        
        protected static Dictionary<string, DeviceLibManager> _dicDatabase = null;
        protected List<DeviceGroup> _lstDataSet;

        public List<DeviceGroup> DeviceGroups
        {
                get { return null;}
        }

        protected void Initialize()
        {
        }

        public DeviceLibManager()
        {
        }

        public void Reload()
        {

        }
        
    }
}
