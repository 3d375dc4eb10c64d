using System;
using System.Collections;
using System.Collections.Generic;

namespace City.Data
{
    /// <summary>
    /// The fields of a class or record: a native CATT_STRU whose header array holds one 52-byte
    /// CFIELD_HEAD per field. The managed items point into that array by index.
    /// </summary>
    public unsafe class FieldCollection : IEnumerable<Field>, IDisposable
    {
        internal CATT_STRU* _stru;
        internal bool _needFree;
        protected List<Field> _items = new List<Field>();

        public FieldCollection()
        {
            _stru = Module1.CATT_STRU_New();
            _needFree = true;
        }

        /// <summary>
        /// Borrows a structure that another object keeps alive.
        /// </summary>
        public FieldCollection(IntPtr pCATT_STRU)
        {
            _stru = (CATT_STRU*)pCATT_STRU.ToPointer();
            CacheItems();
        }

        public virtual IntPtr Handle
        {
            get { return new IntPtr(_stru); }
        }

        /// <summary>
        /// Rebuilds the managed items from the native structure; call it after the engine fills
        /// the structure.
        /// </summary>
        internal void CacheItems()
        {
            _items.Clear();
            int count = Module1.CATT_STRU_GetCount(_stru);
            for (int i = 0; i < count; i++)
            {
                Field field = new Field(IntPtr.Zero);
                field._stru = _stru;
                field._index = (short)i;
                field.SyncHead();
                _items.Add(field);
            }
        }

        /// <summary>
        /// Appends a copy of the field's head as the last field.
        /// </summary>
        public virtual void Add(Field field)
        {
            field.SyncHead();
            Module1.CATT_STRU_AddField(_stru, field._head);
            CacheItems();
        }

        public virtual int Count
        {
            get { return _items.Count; }
        }

        public virtual Field this[int index]
        {
            get { return _items[index]; }
        }

        public virtual IEnumerator<Field> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            if (_needFree && _stru != null)
                Module1.CATT_STRU_Delete(_stru);
            _stru = null;
            _needFree = false;
            _items.Clear();
            GC.SuppressFinalize(this);
        }
    }
}
