using System;

namespace City.Data
{
    /// <summary>
    /// Collection of classes belonging to one dataset, identified by DsUrl.
    /// </summary>
    public class FeatureClassCollection : ClassCollection
    {
        public FeatureClassCollection()
        {
        }

        #region Events
        public event AppendLogEventHandler AppendLogEvent;
        public event StepEventHandler StepEvent;
        #endregion

        protected string _dsUrl;

        public string DsUrl
        {
            get { return _dsUrl; }
        }

        /// <summary>
        /// Loads the classes of the data set at dsUrl, each wrapped by newClass (a SpaceClass when
        /// null); the name is the URL's last part, the data set's name.
        /// </summary>
        protected unsafe void Initalize(string dsUrl, Converter<IntPtr, SpaceClass> newClass)
        {
            int count = 0;
            _dsUrl = dsUrl;
            _name = dsUrl.Substring(dsUrl.LastIndexOf('/') + 1);
            CObjectSpace** arrCls = Module1.CGDataBase_GetClassList(dsUrl, &count);
            FillClsList(arrCls, count, newClass);
            if (arrCls != null)
                Module1.crm(arrCls);
        }
    }
}
