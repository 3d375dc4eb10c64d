using System.Collections.Generic;
using City;

namespace City.Data
{
    public class DeviceLibManager
    {

        #region Special process
        protected static string _gdbUrl = "GDBP://MapGISLocal/CIVDEVICELIB";
      
        /// <summary>
        /// The one manager of the device library at _gdbUrl, made and initialised on first use.
        /// </summary>
        public static DeviceLibManager GetInstance()
        {
                if (_dicDatabase == null)
                    _dicDatabase = new Dictionary<string, DeviceLibManager>();
                DeviceLibManager manager = null;
                _dicDatabase.TryGetValue(_gdbUrl, out manager);
                if (manager == null)
                {
                    manager = new DeviceLibManager();
                    manager.Initialize();
                    _dicDatabase.Add(_gdbUrl, manager);
                }
                return manager;
        }
        #endregion
        
        protected static Dictionary<string, DeviceLibManager> _dicDatabase = null;
        protected List<DeviceGroup> _lstDataSet;

        public List<DeviceGroup> DeviceGroups
        {
                get { return _lstDataSet; }
        }

        /// <summary>
        /// One group for each data set of the library's database, holding that data set's classes.
        /// </summary>
        protected void Initialize()
        {
            _lstDataSet = new List<DeviceGroup>();
            foreach (string name in Module1.CGDataBase_GetDataSetNames(_gdbUrl))
            {
                DeviceGroup group = new DeviceGroup();
                group.Initalize(_gdbUrl + "/ds/" + name);
                _lstDataSet.Add(group);
            }
        }

        public DeviceLibManager()
        {
        }

        public void Reload()
        {
            Initialize();
        }
        
    }
}
