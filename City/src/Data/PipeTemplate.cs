/*
 * Loads one data set of the template database as a collection of Device objects, cached per data
 * set URL in the shared ClassCollection._dicDatabase. Initalize fills the class list and the name
 * maps, then keeps the non-annotation classes as the device list. NewDevice and AddDevice create a
 * new feature class in the data set and register it in the class list, the name map and the device
 * list.
 */
using System;
using System.Collections.Generic;
using City;
namespace City.Data
{
    public partial class PipeTemplate : FeatureClassCollection
    {
        #region Special process
        protected static string _templateGdbUrl = "GDBP://MapGISLocal/CIVTEMPLATES";

        public static PipeTemplate GetInstance(string templateName)
        {
            string url = null;
            url = _templateGdbUrl+"/ds/"+ templateName;
            if (ClassCollection._dicDatabase == null)

                ClassCollection._dicDatabase = new Dictionary<string, ClassCollection>();

            PipeTemplate tmpPipeTemplate = null;
            ClassCollection tmpClassCollection = null;
            ClassCollection._dicDatabase.TryGetValue(url, out tmpClassCollection);
            // The cache is shared with the other collection types, so an entry of another type
            // under this URL makes the cast throw.
            tmpPipeTemplate = (PipeTemplate)tmpClassCollection;
            if (tmpPipeTemplate == null)
            {
                tmpPipeTemplate = new PipeTemplate();
                tmpPipeTemplate.Initalize(url);
                ClassCollection._dicDatabase.Add(url, tmpPipeTemplate);
            }
            return tmpPipeTemplate;
        }
        #endregion

        protected List<Device> _devices;

        public List<Device> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// For example, data set URL ".../ds/Gas" with name "Gas" gives ".../ds/Gas/ncls/Gas".
        /// </summary>
        public string NetUrl
        { get { return _dsUrl + "/ncls/" + _name; } }

        public PipeTemplate()
        {
            _devices = new List<Device>();
        }

        public override void Reload()
        {
            // Does nothing before the first Initalize.
            if (string.IsNullOrEmpty(_dsUrl))
                return;
            Initalize(_dsUrl);
        }

        /// <summary>
        /// Loads the classes of the template's data set at dsUrl, each as a Device; the feature
        /// classes among them are the template's devices. The name is the URL's last part, the
        /// template's name.
        /// </summary>
        public void Initalize(string dsUrl)
        {
            Initalize(dsUrl, delegate(IntPtr pCObjectSpace) { return new Device(pCObjectSpace); });
            _devices.Clear();
            foreach (SpaceClass cls in _clsList)
            {
                // The cast holds because the converter above wrapped every class as a Device.
                if (cls.Type != SpaceType.AnnotationCls)
                    _devices.Add((Device)cls);
            }
        }

        /// <summary>
        /// Creates a simple feature class named name in the template's data set, laid out by
        /// fields, and adds it as a device; a name already in use throws.
        /// </summary>
        public unsafe Device NewDevice(string name, ClassGeomType geomType, FieldCollection fields)
        {
            // Checks both maps, so a device name cannot repeat the name of any class, annotation
            // or feature.
            if (_dicSFClsNameAndCls.ContainsKey(name) || _dicAClsNameAndCls.ContainsKey(name))
                throw new Exception("a class named " + name + " already exists");
            CObjectSpace* pCls = Module1.CGDataBase_CreateClass(_dsUrl, name, (int)SpaceType.SFeatureCls, (int)geomType, (CATT_STRU*)fields.Handle.ToPointer());
            if (pCls == null)
                throw new Exception("can not create device " + name);
            Device newDevice = new Device(new IntPtr(pCls));
            _clsList.Add(newDevice);
            // Registered under the requested name, not under a name read back from the new class.
            _dicSFClsNameAndCls[name] = newDevice;
            _devices.Add(newDevice);
            return newDevice;
        }
        public Device GetDevice(string name)
        {
            Device dev = null;
            foreach (Device dev_loopVariable in this.Devices)
            {
                dev = dev_loopVariable;
                // Matches NameWithoutSuffix exactly; the first match is returned and null means
                // none.
                if ((name == dev.NameWithoutSuffix))
                {
                    return dev;
                }
            } return null;

            
        }
            public Device AddDevice(Device dev)
        {
            // Copies dev's full Name, geometry type and fields into a new class of this template;
            // a name already used here throws.
            return this.NewDevice(dev.Name, dev.GeomType, dev.GetFields());
        }
    }
}
