using System;

namespace City.Data
{
    /// <summary>
    /// One row of attribute values in a native CRecord, laid out by the record's field structure.
    /// </summary>
    public unsafe class Record : IRecord, IHandleWrapper, IDisposable
    {
        internal CRecord* _rcd;
        internal bool _needFree;
        protected FieldCollection _fields;

        public Record()
        {
            _rcd = Module1.CRecord_New();
            _needFree = true;
        }

        public Record(IntPtr pCRecord)
        {
            AttachHandle(pCRecord);
        }

        public virtual void AttachHandle(IntPtr pCRecord)
        {
            if (_needFree && _rcd != null)
                Module1.CRecord_Delete(_rcd);
            _rcd = (CRecord*)pCRecord.ToPointer();
            _needFree = false;
        }

        public virtual IntPtr DetachHandle()
        {
            CRecord* rcd = _rcd;
            _rcd = Module1.CRecord_New();
            _needFree = true;
            return new IntPtr(rcd);
        }

        public virtual IntPtr Handle
        {
            get { return new IntPtr(_rcd); }
        }

        /// <summary>
        /// Gives the record the field structure its values are laid out by; values are cleared.
        /// </summary>
        public virtual void SetFields(FieldCollection fields)
        {
            _fields = fields;
            Module1.CRecord_SetStru(_rcd, fields._stru);
        }

        /// <summary>
        /// The fields the record's values are laid out by, as the engine or SetFields gave them.
        /// </summary>
        protected virtual FieldCollection Fields
        {
            get
            {
                if (_fields == null || _fields._stru != Module1.CRecord_GetStru(_rcd))
                {
                    _fields = new FieldCollection(new IntPtr(Module1.CRecord_GetStru(_rcd)));
                }
                return _fields;
            }
        }

        public virtual int FieldCount
        {
            get { return Fields.Count; }
        }

        public virtual object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public virtual object this[int i]
        {
            get { return GetValue(i); }
        }

        public virtual string GetName(int i)
        {
            return Fields[i].Name;
        }

        /// <summary>
        /// Compares names without regard to case; -1 when no field has the name.
        /// </summary>
        public virtual int GetOrdinal(string name)
        {
            for (int i = 0; i < FieldCount; i++)
                if (string.Compare(GetName(i), name, true) == 0)
                    return i;
            return -1;
        }

        public virtual string GetDataTypeName(int i)
        {
            return Field.GetFieldTypeName(Fields[i].Type);
        }

        public virtual Type GetFieldType(int i)
        {
            object value = GetValue(i);
            return value == null ? typeof(object) : value.GetType();
        }

        public virtual int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        /// <summary>
        /// Null for a null value or an index outside the fields.
        /// </summary>
        public virtual object GetValue(int i)
        {
            return Module1.CRecord_GetValue(_rcd, i);
        }

        public void Dispose()
        {
            if (_needFree && _rcd != null)
                Module1.CRecord_Delete(_rcd);
            _rcd = null;
            _needFree = false;
            GC.SuppressFinalize(this);
        }
    }
}
