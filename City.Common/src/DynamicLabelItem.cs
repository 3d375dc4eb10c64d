/*
 * Holds three strings for one dynamic label entry: a field name plus text placed before and after
 * it. The properties read and write their backing fields with no checks.
 */
namespace City.Common
{
    /// <summary>
    /// City.Common.DynamicLabelItem类的实现.
    /// </summary>
    public class DynamicLabelItem
    {
        private string m_strFieldName;
        private string m_strPrefix;
        private string m_strPostfix;

        public string FieldName
        {
            get { return m_strFieldName; }
            set { m_strFieldName = value; }
        }
        public string Prefix
        {
            get { return m_strPrefix; }
            set { m_strPrefix = value; }
        }
        public string Postfix
        {
            get { return m_strPostfix; }
            set { m_strPostfix = value; }
        }
        public DynamicLabelItem()
        {
        }
    }
}
