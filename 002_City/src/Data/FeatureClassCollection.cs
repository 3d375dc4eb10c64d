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
    }
}
