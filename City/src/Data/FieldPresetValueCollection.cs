/*
 * Keeps an ordered list of FieldPresetValue entries and mirrors it into the preset entries of a
 * native field header. Outside caching, each insert or replacement first rejects a duplicate title
 * or value, and every change ends with FlushItems, which rewrites the whole native array from the
 * list. Items carry hooks into this collection while they are in it, so editing an item's Title or
 * Value runs the same check and flush. AttachHead goes the other way, replacing the list with the
 * header's stored items while _isCaching is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace City.Data
{
    /// <summary>
    /// 字段预设值列表
    /// </summary>
	public unsafe partial class FieldPresetValueCollection : IList<FieldPresetValue>, IDisposable
    {
		#region IList<FieldPresetValue> 成员

        /// <summary>
        /// Starts with no header, so FlushItems does nothing until AttachHead supplies one.
        /// </summary>
        internal FieldPresetValueCollection()
        {
            _list = new List<FieldPresetValue>();
            _isCaching = false;
        }

		public virtual void Add(FieldPresetValue item)
		{
			if (!_isCaching)
			{
				// Titles match with ordinal ==, values with object.Equals; e.g. adding B with
				// value 1 when A with value 1 exists fails on the value. Both checks run before
				// the list changes.
				if (this.FindTitle(item._title, -1) >= 0)
					throw new InvalidOperationException("The same title already exists.");
				if (this.FindValue(item._value, -1) >= 0)
					throw new InvalidOperationException("The same value already exists.");
			}

			_list.Add(item);

			// Hooking the item makes its later Title or Value edits run this collection's checks
			// and flush.
			item._titleChanging += new FieldPresetValue.EventTitleChanging(OnItemTitleChanging);
			item._titleChanged += new FieldPresetValue.EventTitleChanged(OnItemTitleChanged);
			item._valueChanging += new FieldPresetValue.EventValueChanging(OnItemValueChanging);
			item._valueChanged += new FieldPresetValue.EventValueChanged(OnItemValueChanged);

			if (!_isCaching)
				FlushItems ();
		}

		public virtual void Insert(int index, FieldPresetValue item)
		{
			if (!_isCaching)
			{
				if (this.FindTitle(item._title, -1) >= 0)
					throw new InvalidOperationException("The same title already exists.");
				if (this.FindValue(item._value, -1) >= 0)
					throw new InvalidOperationException("The same value already exists.");
			}

			// An index outside 0..Count throws from List.Insert, after the duplicate checks and
			// before any hooks are added.
			_list.Insert(index, item);

			item._titleChanging += new FieldPresetValue.EventTitleChanging(OnItemTitleChanging);
			item._titleChanged += new FieldPresetValue.EventTitleChanged(OnItemTitleChanged);
			item._valueChanging += new FieldPresetValue.EventValueChanging(OnItemValueChanging);
			item._valueChanged += new FieldPresetValue.EventValueChanged(OnItemValueChanged);

			if (!_isCaching)
				FlushItems ();
		}

		public virtual void CopyTo(FieldPresetValue[] array, int arrayIndex)
		{
			// There is no room check: an array too short throws partway, leaving the earlier slots
			// filled.
			for (int i = 0; i < this.Count; i++)
			{
				array [arrayIndex++] = this [i];
			}
		}

		/// <summary>
		/// The removed item's handlers are detached, so its later edits no longer touch the list.
		/// </summary>
		public virtual void RemoveAt(int index)
		{
			DetachItem(_list[index]);
			_list.RemoveAt(index);

			if (!_isCaching)
				FlushItems ();
		}

		public virtual bool Remove(FieldPresetValue item)
		{
			// IndexOf compares by reference, since FieldPresetValue does not override Equals, so
			// an equal-looking copy is not found.
			int index = this.IndexOf(item);
			if (index < 0)
				return false;
			this.RemoveAt (index);
			return true;
		}

		public virtual void Clear()
		{
			// Each item is unhooked before the list empties; the flush then writes zero entries
			// with a null buffer.
			foreach (FieldPresetValue item in _list)
				DetachItem(item);
			_list.Clear();

			if (!_isCaching)
				FlushItems ();
		}

		public virtual int Count
		{
			get
			{
				return _list.Count;
			}
		}

		public virtual FieldPresetValue this[string title]
		{
			get
			{
				// title.Equals means a null title throws; the first match wins and no match gives
				// null.
				foreach(FieldPresetValue item in this) 
				{
					if (title.Equals(item.Title))
						return item;
				}
				return null;
			}
			set
			{
				// With no matching title the set does nothing; a match goes through the int
				// indexer and its duplicate checks.
				int index = -1;
				for (int i = 0; i < this.Count; i++)
				{
					if (title.Equals(this [i].Title))
					{
						index = i;
						break;
					}
				}

				if (index > -1)
					this [index] = value;
			}
		}

		public virtual FieldPresetValue this[int index]
		{
			get
			{
				return _list[index];
			}
			set
			{
				// The same duplicate rule as Add, the list's own slot excepted; the new item takes
				// over the handlers of the old one.
				if (!_isCaching)
				{
					if (this.FindTitle(value._title, index) >= 0)
						throw new InvalidOperationException("The same title already exists.");
					if (this.FindValue(value._value, index) >= 0)
						throw new InvalidOperationException("The same value already exists.");
				}

				// The old item is unhooked so its later edits no longer check or flush this list.
				DetachItem(_list[index]);
				_list[index] = value;

				value._titleChanging += new FieldPresetValue.EventTitleChanging(OnItemTitleChanging);
				value._titleChanged += new FieldPresetValue.EventTitleChanged(OnItemTitleChanged);
				value._valueChanging += new FieldPresetValue.EventValueChanging(OnItemValueChanging);
				value._valueChanged += new FieldPresetValue.EventValueChanged(OnItemValueChanged);

				if (!_isCaching)
					FlushItems ();
			}
		}

		public virtual bool Contains(FieldPresetValue item)
		{
			return _list.Contains(item);
		}

		public virtual int IndexOf(FieldPresetValue item)
		{
			return _list.IndexOf(item);
		}

		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			// Both enumerators are the List's own, so changing the collection while iterating
			// makes MoveNext throw.
			return _list.GetEnumerator();
		}

		public virtual IEnumerator<FieldPresetValue> GetEnumerator2()
		{
			return _list.GetEnumerator();
		}

        System.Collections.Generic.IEnumerator<FieldPresetValue> IEnumerable<FieldPresetValue>.GetEnumerator()
        {
            return GetEnumerator2();
        }

		#endregion

        /// <summary>
        /// 查找列表中的指定标题项
        /// </summary>
        /// <param name="title">要查找的标题</param>
        /// <returns>若列表中存在指定标题项，返回该项的索引，否则返回 -1</returns>
        internal int FindTitle(string title, int except)
        {
            // except is skipped so an item isn't compared with itself when its own slot is
            // rewritten; -1 skips none. String == compares by value and treats two nulls as equal.
            for (int i = 0; i < _list.Count; i++)
            {
                if (i == except)
                    continue;

                if (_list[i]._title == title)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// 查找列表中的指定值项
        /// </summary>
        /// <param name="val">要查找的值</param>
        /// <returns>若列表中存在指定值项，返回该项的索引，否则返回 -1</returns>
        internal int FindValue(object val, int except)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (i == except)
                    continue;

                // Values are compared with object.Equals, so two boxed 5s or two equal strings
                // match.
                if (object.Equals(_list[i]._value, val))
                    return i;
            }

            return -1;
        }

        internal CFIELD_HEAD* _head;
        internal List<FieldPresetValue> _list;
        /// <summary>
        /// True only inside AttachHead's load loop; while set, Add, Insert and the int indexer skip
        /// duplicate checks and every flush is skipped.
        /// </summary>
        internal bool _isCaching;

        internal void OnItemTitleChanging(FieldPresetValue item, string val)
        {
            // Runs before the item stores the new title, so throwing cancels the edit;
            // IndexOf(item) keeps the item from matching its own slot.
            if (this.FindTitle(val, IndexOf(item)) >= 0)
                throw new InvalidOperationException("The same title already exists.");
        }

        internal void OnItemTitleChanged(FieldPresetValue item)
        {
            if (!_isCaching)
                FlushItems ();
        }

        internal void OnItemValueChanging(FieldPresetValue item, object val)
        {
            if (this.FindValue(val, IndexOf(item)) >= 0)
                throw new InvalidOperationException("The same value already exists.");
        }

        internal void OnItemValueChanged(FieldPresetValue item)
        {
            if (!_isCaching)
                FlushItems ();
        }

        private void DetachItem(FieldPresetValue item)
        {
            item._titleChanging -= new FieldPresetValue.EventTitleChanging(OnItemTitleChanging);
            item._titleChanged -= new FieldPresetValue.EventTitleChanged(OnItemTitleChanged);
            item._valueChanging -= new FieldPresetValue.EventValueChanging(OnItemValueChanging);
            item._valueChanged -= new FieldPresetValue.EventValueChanged(OnItemValueChanged);
        }

        /// <summary>
        /// Takes the field head the items belong to and loads the items it holds in place of the
        /// list's; a null head holds none.
        /// </summary>
        internal void AttachHead(CFIELD_HEAD* head)
        {
            _head = head;
            _list.Clear();
            if (head == null)
                return;

            int count = 0;
            // count receives the number of stored entries; crcf points at that many consecutive
            // entries and is handed to crm once read.
            tagComboFieldItem* crcf = Module1.CFIELD_HEAD_GetComboItems(head, &count);
            // Caching loads the stored items as they are, with no checks and no flush.
            _isCaching = true;
            for (int i = 0; i < count; i++)
            {
                FieldPresetValue item = new FieldPresetValue();
                CrcfToItem(crcf + i, item);
                Add(item);
            }
            _isCaching = false;
            Module1.crm(crcf);
        }

        internal void CrcfToItem(tagComboFieldItem* crcf, FieldPresetValue item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (crcf == null)
            {
                throw new ArgumentNullException("crcf");
            }

            item._title = Module1.MarshalString((sbyte*)crcf);

            // The value layout follows the type byte at offset 24 of the header; e.g. code 4
            // converts the double at 1024 to Int32, rounding 2.5 to 2 and throwing
            // OverflowException outside the Int32 range.
            switch (*(sbyte*)((nint)_head + 24))
            {
                case 0:
                    item._value = Module1.MarshalString((sbyte*)((nint)crcf + 512));
                    break;
                case 1:
                    item._value = Convert.ToByte(*(double*)((nint)crcf + 1024));
                    break;
                case 3:
                    item._value = Convert.ToInt16(*(double*)((nint)crcf + 1024));
                    break;
                case 4:
                    item._value = Convert.ToInt32(*(double*)((nint)crcf + 1024));
                    break;
                case 5:
                    // Code 5 alone reads a long at 1032 instead of the double.
                    item._value = Convert.ToInt64(*(long*)((nint)crcf + 1032));
                    break;
                case 6:
                    item._value = Convert.ToSingle(*(double*)((nint)crcf + 1024));
                    break;
                case 7:
                    item._value = Convert.ToDouble(*(double*)((nint)crcf + 1024));
                    break;
                case 9:
                case 10:
                case 11:
                    {
                        // Dates come back as text parsed with the current culture; text that does
                        // not parse throws FormatException.
                        DateTime dt = Convert.ToDateTime(Module1.MarshalString((sbyte*)((nint)crcf + 512)));
                        item._value = dt;
                    }
                    break;
                default:
                    // Unlisted codes, 2 and 8 among them, cannot hold presets.
                    throw new InvalidOperationException("Preset values is not supported by this Field Type.");
            }
        }

        /// <summary>
        /// Writes every item, in list order, into the field head's native preset entries, laid out
        /// as CrcfToItem reads them back: the title at offset 0, text and date values at 512,
        /// numbers at 1024, and Int64 at 1032. Does nothing while no head is set.
        /// </summary>
        internal void FlushItems()
        {
            if (_head == null)
                return;

            int count = _list.Count;
            // One entry per item; an empty list passes a null buffer and a count of 0.
            tagComboFieldItem* crcf = count > 0 ? (tagComboFieldItem*)Module1.@new((uint)(count * sizeof(tagComboFieldItem))) : null;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    FieldPresetValue item = _list[i];
                    tagComboFieldItem* cur = crcf + i;

                    // Titles are capped at 512, the span before the text value area at offset 512.
                    Module1.UnmarshalAndCopyString((sbyte*)cur, item._title, 512);

                    // The same type byte at offset 24 of the header that CrcfToItem reads.
                    switch (*(sbyte*)((nint)_head + 24))
                    {
                        case 0:
                            Module1.UnmarshalAndCopyString((sbyte*)((nint)cur + 512), Convert.ToString(item._value), 512);
                            break;
                        case 1:
                        case 3:
                        case 4:
                        case 6:
                        case 7:
                            *(double*)((nint)cur + 1024) = Convert.ToDouble(item._value);
                            break;
                        case 5:
                            *(long*)((nint)cur + 1032) = Convert.ToInt64(item._value);
                            break;
                        // Dates are kept as text in the current culture, the form CrcfToItem parses.
                        case 9:
                            Module1.UnmarshalAndCopyString((sbyte*)((nint)cur + 512), Convert.ToDateTime(item._value).ToShortDateString(), 512);
                            break;
                        case 10:
                            Module1.UnmarshalAndCopyString((sbyte*)((nint)cur + 512), Convert.ToDateTime(item._value).ToLongTimeString(), 512);
                            break;
                        case 11:
                            Module1.UnmarshalAndCopyString((sbyte*)((nint)cur + 512), Convert.ToDateTime(item._value).ToString(), 512);
                            break;
                        default:
                            throw new InvalidOperationException("Preset values is not supported by this Field Type.");
                    }
                }

                // All count entries are passed in one call.
                Module1.CFIELD_HEAD_SetComboItems(_head, crcf, count);
            }
            finally
            {
                // The buffer is deleted whether the loop finished or threw.
                if (crcf != null)
                    Module1.delete(crcf);
            }
        }

        #region 实现IDisposable 接口

        private void ReleaseManagedResources()
        {
        }

        //将当前实例所使用的资源释放。
        //disposing   bool 值

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManagedResources();
            }
        }

        //释放当前实例使用的所有资源。

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
