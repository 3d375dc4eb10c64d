/*
 * Wraps one native field header in managed properties that read and write its name, type, lengths,
 * precision and flag bits at fixed byte offsets. The header is either owned (allocated here and
 * deleted by dgr on Dispose or re-attach) or borrowed through AttachHandle, and DetachHandle hands
 * ownership to the caller. When _stru is set, SyncHead re-derives the header as slot _index of an
 * array reached through _stru, and each header-reading property calls it first. One
 * FieldPresetValueCollection lives as long as the Field and is re-attached whenever AttachHandle
 * or SyncHead changes the header. Stream loading, saving and cloning go through Module1 routines
 * on the header.
 */
using System;
using System.Runtime.InteropServices;

namespace City.Data
{
   /// <summary>
    /// 数据库字段对象
    /// </summary>
	public unsafe partial class Field : IHandleWrapper, IDisposable
	{
        /// <summary>
        /// 通过套间类型数据数据库字段对象
        /// </summary>
		public Field(IntPtr pCFIELD_HEAD)
		{
			// Pointers are cleared and ownership set to false before AttachHandle runs, so its
			// call to dgr has nothing to free.
			this._head = (CFIELD_HEAD*)0;
			this._needFree = false;
			this._stru = (CATT_STRU*)0;
	        _index = 0;

			// Must exist before AttachHandle, which calls AttachHead on it.
			this._presetValues = new FieldPresetValueCollection();

			this.AttachHandle(pCFIELD_HEAD);
		}

		/// <summary>
		/// 创建一个独立的字段对象，字段头由自身分配并释放
		/// </summary>
		public Field()
		{
			// This instance owns the header, so dgr deletes it on Dispose or on a later
			// AttachHandle.
			this._head = (CFIELD_HEAD*)Module1.@new((uint)sizeof(CFIELD_HEAD));
			this._needFree = true;
			this._stru = (CATT_STRU*)0;
			_index = 0;

			this._presetValues = new FieldPresetValueCollection();
			// With _stru null, SyncHead never moves this header, so the presets stay bound to it.
			this._presetValues.AttachHead(this._head);
		}

		public virtual void AttachHandle(IntPtr pCFIELD_HEAD)
		{
			// A borrowed head is never freed here; an owned one is released first.
			this.dgr();
			this._head = (CFIELD_HEAD*)pCFIELD_HEAD.ToPointer();
			this._needFree = false;
			this._stru = (CATT_STRU*)0;
			this._presetValues.AttachHead(this._head);
		}

		/// <summary>
		/// Hands the head to the caller, who then owns it; a fresh zeroed head takes its place.
		/// </summary>
		public virtual IntPtr DetachHandle()
		{
			// Synced first so the pointer handed out is the current slot rather than a stale one.
			this.SyncHead();
			IntPtr result = (IntPtr)this._head;
			// The replacement is owned and freed by Dispose; the detached header is left entirely
			// to the caller.
			this._head = (CFIELD_HEAD*)Module1.@new((uint)sizeof(CFIELD_HEAD));
			this._needFree = true;
			// Clearing _stru stops SyncHead from overwriting the new header with an array slot.
			this._stru = (CATT_STRU*)0;
			return result;
		}

		/// <summary>
		/// Deletes the header only when this instance owns it, then clears pointer and flag, so a
		/// second call does nothing.
		/// </summary>
		private void dgr()
		{
			if (this._needFree && this._head != null)
				Module1.delete(this._head);
			this._head = (CFIELD_HEAD*)0;
			this._needFree = false;
		}

		internal System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Created once per Field; AttachHead swaps which header it reads and writes.
        /// </summary>
        internal FieldPresetValueCollection _presetValues;

        #region 实现IDisposable 接口

		//将当前实例所使用的资源释放。
		//disposing   bool 值

		protected virtual void Dispose( bool disposing )
		{
			if ( disposing )
			{

		        this._presetValues._head = null;

				if ( this._presetValues != null )
					this._presetValues.Dispose();

				// An owned header is deleted here; a borrowed one stays with whoever supplied it.
				this.dgr ();
			}
			else
			{
				// With disposing false the collection is not touched; only an owned header is
				// released.
				this.dgr ();
			}
		}

		//释放当前实例使用的所有资源。

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		#endregion


		#region IHandle 接口

        /// <summary>
        /// The native header that the properties read through raw offsets; null after dgr.
        /// </summary>
        internal CFIELD_HEAD* _head;
		/// <summary>
		/// True when dgr must delete _head.
		/// </summary>
		internal bool _needFree;
        /// <summary>
        /// When non-null, SyncHead takes the header from the array pointer stored at _stru + 0x10
        /// instead of keeping _head.
        /// </summary>
        internal CATT_STRU* _stru;
        /// <summary>
        /// Slot within that array; e.g. _index 3 selects the fourth CFIELD_HEAD.
        /// </summary>
        internal short _index;

		public virtual IntPtr Handle
		{
			get
			{
				// The pointer as currently held; null after Dispose.
				return (IntPtr)this._head;
			}
		}

		#endregion

		/// <summary>
		/// 返回表示当前 Field 对象的字符串。
		/// </summary>
		/// <returns>
		/// 返回表示当前 Field 对象的字符串。
		/// </returns>
		public override string ToString()
		{
			// For example a field named ID of type Int32 gives ID, a tab, then (Int32).
			return string.Format("{0}\t({1})", this.Name, this.Type);
		}

		public static string GetFieldTypeName(FieldType type)
		{
			// Each listed FieldType maps to a label; any value with no case, such as an integer
			// cast to FieldType, gets the default label.
			switch (type)
			{
				case FieldType.String:
					return "字符串型";
				case FieldType.Byte:
					return "字节型";
				case FieldType.Bool:
					return "布尔型";
				case FieldType.Int16:
					return "16位整型";
				case FieldType.Int32:
					return "32位整型";
				case FieldType.Int64:
					return "64位整型";
				case FieldType.Float:
					return "浮点型";
				case FieldType.Double:
					return "双精度型";
				case FieldType.Numeric:
					return "数值型";
				case FieldType.Date:
					return "日期型";
				case FieldType.Time:
					return "时间型";
				case FieldType.DateTime:
					return "邮戳型";
				case FieldType.Binary:
					return "字节流型";
				case FieldType.Blob:
					return "二进制型";
				case FieldType.Text:
					return "文本型";
				case FieldType.Picture:
					return "图片型";
				case FieldType.Map:
					return "地图型";
				case FieldType.Sound:
					return "音频型";
				case FieldType.Video:
					return "视频型";
				case FieldType.Table:
					return "表格型";
				case FieldType.Extend:
					return "扩展型";
				case FieldType.IpAddress:
					return "IP地址型";
				default:
					return "未知类型";
			}
		}

		public static Field FromStream(System.IO.Stream stream)
		{
            int len = 0;
            sbyte* head;
            byte[] arr = null;
            Field field = null;

            // Reads from the current position to the end; Length and Position require a seekable
            // stream.
            len = (int)(stream.Length - stream.Position);
            arr = new byte[len];
            // A single Read may return fewer bytes than requested, so it is repeated until the
            // stream ends.
            int read = 0, n;
            while (read < len && (n = stream.Read(arr, read, len - read)) > 0)
                read += n;
            // If the stream ends early, only the bytes actually read are passed on.
            len = read;

            // The bytes go into a native buffer from csz, which ctn loads into the new Field's own
            // header before the buffer is handed to crm.
            head = (sbyte*)Module1.csz((uint)len);
            Marshal.Copy(arr, 0, (IntPtr)head, len);

            field = new Field();
            Module1.ctn(field._head, head, (uint)len, 0);

            Module1.crm(head);

            return field;
		}

      	public void Save(System.IO.Stream stream)
        {
            int len;
            byte[] arr = null;

            // Synced first so the current slot is the one written.
            this.SyncHead ();

            // ctm gives the byte count; ctl fills a native buffer of that size, which is copied
            // out, handed to crm, then written at the stream's current position.
            len = Module1.ctm(_head);
            sbyte* h = (sbyte*)Module1.csz((uint)len);
            arr = new byte[len];
            Module1.ctl(_head, h, (uint)len, 0);
            Marshal.Copy((IntPtr)h, arr, 0, len);
            Module1.crm(h);
            stream.Write(arr, 0, len);
        }

		public object Clone()
		{
			Field item = null;

            // The copy gets its own owned header filled by ctk from this one, with no _stru link.
            this.SyncHead ();

			item = new Field();
            Module1.ctk(item._head, _head);

			return item;
		}

		/// <summary>
		/// 获取或设置字段名
		/// </summary>
		public string Name
		{
			get
			{
                this.SyncHead ();
                // The name is the string at offset 4; writes are capped at 20 by
                // UnmarshalAndCopyString.
                return Module1.MarshalString((sbyte*)((nint)_head + 4));
			}
			set
            {
				this.SyncHead ();
                Module1.UnmarshalAndCopyString((sbyte*)((nint)_head + 4), value, 20);
            }
		}

		/// <summary>
		/// 获取或设置字段类型，详见 FieldType 枚举
		/// </summary>
		public FieldType Type
		{
			get
			{
                this.SyncHead();
                // The byte at offset 24 is the type code that Length, Precision, ChangeType and
                // the preset collection all switch on.
                return (FieldType)(*(sbyte*)((nint)_head + 24));
            }
			set
            {
                this.SyncHead();
                *(sbyte*)((nint)_head + 24) = (sbyte)value;
                // ChangeType overwrites lengths and precision with the new type's defaults, so set
                // Type before Length, FieldLength, MaskLength or Precision.
                this.ChangeType();
            }
		}

		/// <summary>
		/// 获取或设置字段的长度。对于数值型和文本型字段：若为数值型字段，它等于定点数字长度 + 小数保留位数（再加上小数点位数）；若为文本型字段，则为保留的字符长度。
		/// </summary>
		public int Length
		{
			get
			{
                this.SyncHead();
                // Type codes 6 and 7 report the value at offset 34 (MaskLength); every other code
                // reports offset 32 (FieldLength).
                if (*(sbyte*)((nint)_head + 24) >= 6)
                {
                    if (*(sbyte*)((nint)_head + 24) <= 7)
                    {
                        return *(short*)((nint)_head + 34);
                    }
                }
                return *(short*)((nint)_head + 32);
            }
			set
			{
                this.SyncHead();
                // Which slot a write reaches depends on the type code; codes 1–5, 8–11 and any
                // unlisted code drop the value without error.
                switch (*(sbyte*)((nint)_head + 24))
                {
                    // Code 0 stores the value and one less, e.g. 65 gives FieldLength 65 and
                    // MaskLength 64, the same pair ChangeType sets for String.
                    case 0:
                        *(short*)((nint)_head + 32) = (short)value;
                        *(short*)((nint)_head + 34) = (short)(value - 1);
                        break;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        break;
                    case 6:
                    case 7:
                        *(short*)((nint)_head + 34) = (short)value;
                        break;
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                        break;
                    case 12:
                        *(short*)((nint)_head + 32) = (short)value;
                        break;
                }
            }
		}

		/// <summary>
		/// 获取或设置字段的字段长度（不含位数分割符号的长度）
		/// </summary>
		public int FieldLength
		{
			get
			{
                this.SyncHead();
                return *(short*)((nint)_head + 32);
            }
			set
            {
                // The cast wraps values past 32767, e.g. 40000 is stored as -25536.
                this.SyncHead();
                *(short*)((nint)_head + 32) = (short)value;
            }
		}

		/// <summary>
		/// 获取或设置字段的长度（含分割符号的长度）
		/// </summary>
		public int MaskLength
		{
			get
			{
				this.SyncHead ();
                return *(short*)((nint)_head + 34);
			}
			set
            {
                this.SyncHead();
                *(short*)((nint)_head + 34) = (short)value;
            }
		}

		/// <summary>
		/// 获取或设置字段的小数位保留个数（主用于数值型字段，数值型字段即可以采用定点数格式也可以采用浮点数格式存储，浮点数存储时没有精度限制，而定点数由于采用整数方式存储，因此必须指定精度，则可以通过该属性进行设置。其他类型设置此属性时将被忽略）
		/// </summary>
		public int Precision
		{
			get
			{
				this.SyncHead ();
                // Read as a signed byte, so a stored 200 comes back as -56.
                return *(sbyte*)((nint)_head + 36);
			}
			set
            {
                this.SyncHead();
                // Only type codes 6 and 7 keep the value; for any other type the write is ignored.
                int typeCode = *(sbyte*)((nint)_head + 24);
                if (typeCode >= 6)
                {
                    if (typeCode <= 7)
                    {
                        *(sbyte*)((nint)_head + 36) = (sbyte)value;
                    }
                }
                return;
            }
		}

		/// <summary>
		/// 获取或设置字段是否的只读的
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				this.SyncHead ();
                // ReadOnly is bit value 2 of the flag word at offset 38, which Hidden shares
                // through bit value 8.
                if ((*(short*)((nint)_head + 38) & 2) != 0)
                {
                    return true;
                }
                return false;
			}
			set
            {
                this.SyncHead();
                // Clearing masks with -3, every bit but 2, so the Hidden bit and the other flags
                // survive.
                if (value)
                {
                    *(short*)((nint)_head + 38) = (short)(*(short*)((nint)_head + 38) | 2);
                    return;
                }
                *(short*)((nint)_head + 38) = (short)(*(short*)((nint)_head + 38) & -3);
            }
		}

		/// <summary>
		/// 获取或设置字段是否为隐藏属性
		/// </summary>
		public bool Hidden
		{
			get
			{
				this.SyncHead ();
                if ((*(short*)((nint)_head + 38) & 8) != 0)
                {
                    return true;
                }
                return false;
			}
			set
            {
                this.SyncHead();
                // Same pattern with bit value 8; masking with -9 clears only that bit.
                if (value)
                {
                    *(short*)((nint)_head + 38) = (short)(*(short*)((nint)_head + 38) | 8);
                    return;
                }
                *(short*)((nint)_head + 38) = (short)(*(short*)((nint)_head + 38) & -9);
            }
		}

		/// <summary>
		/// 获取字段的显示顺序（主要用于创建 Recordset 对象时，由数据源提供的字段顺序获取的字段信息在内存中存储并由本属性构建的字段列表的显示顺序）
		/// </summary>
		public int Order
		{
			get
			{
				this.SyncHead ();
                // No member of this class writes offset 42.
                return *(short*)((nint)_head + 42);
			}
		}

		/// <summary>
		/// 获取或设置表明该字段是否可以为空
		/// </summary>
		public bool AllowNull
		{
			get
			{
				this.SyncHead ();
                // Any nonzero result counts as true; the setter passes 1 or 0.
                if (Module1.CSGetFieldAllowNull(_head) != 0)
                {
                    return true;
                }
                return false;
			}
			set
            {
                this.SyncHead();
                Module1.CSSetFieldAllowNull(_head, value ? 1 : 0);
            }
		}

		/// <summary>
		/// 获取或设置当字段的允许值设置为有限域后，表明该域采用的域ID
		/// </summary>
		public int DmnId
		{
			get
			{
				this.SyncHead ();
                return Module1.CSGetFieldDmnID(_head);
			}
			set
            {
                this.SyncHead();
                Module1.CSSetFieldDmnID(_head, value);
            }
		}

		/// <summary>
		/// 预设值
		/// </summary>
		public FieldPresetValueCollection PresetValues
		{
			get
			{
				// Not synced here; the next SyncHead from another property re-binds the collection
				// if the slot changed.
				return this._presetValues;
			}
		}

		internal void ChangeType()
		{
			// Precision is zeroed first, so only Float, Double and Numeric end with a nonzero
			// value (3, 6 and 6).
			this.SyncHead ();
			*(sbyte*)((nint)_head + 36) = 0;

			// A type with no case here keeps its previous FieldLength and MaskLength.
			switch ((FieldType)(*(sbyte*)((nint)_head + 24)))
			{
				case FieldType.String :
					*(short*)((nint)_head + 32) = 65;
					*(short*)((nint)_head + 34) = 64;

					break;
				case FieldType.Byte :
					*(short*)((nint)_head + 32) = 1;
					*(short*)((nint)_head + 34) = 3;

					break;
				case FieldType.Bool :
					*(short*)((nint)_head + 32) = 1;
					*(short*)((nint)_head + 34) = 1;

					break;
				case FieldType.Int16 :
					*(short*)((nint)_head + 32) = 2;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Int32 :
					*(short*)((nint)_head + 32) = 4;
					*(short*)((nint)_head + 34) = 10;

					break;
				case FieldType.Int64 :
					*(short*)((nint)_head + 32) = 8;
					*(short*)((nint)_head + 34) = 19;

					break;
				case FieldType.Float :
					*(short*)((nint)_head + 32) = 4;
					*(short*)((nint)_head + 34) = 8;
					*(sbyte*)((nint)_head + 36) = 3;

					break;
				case FieldType.Double :
					*(short*)((nint)_head + 32) = 8;
					*(short*)((nint)_head + 34) = 15;
					*(sbyte*)((nint)_head + 36) = 6;

					break;
				case FieldType.Numeric :
					*(short*)((nint)_head + 32) = 22;
					*(short*)((nint)_head + 34) = 15;
					*(sbyte*)((nint)_head + 36) = 6;

					break;
				case FieldType.Date :
					*(short*)((nint)_head + 32) = 4;
					*(short*)((nint)_head + 34) = 10;

					break;
				case FieldType.Time :
					*(short*)((nint)_head + 32) = 10;
					*(short*)((nint)_head + 34) = 10;

					break;
				case FieldType.DateTime :
					*(short*)((nint)_head + 32) = 16;
					*(short*)((nint)_head + 34) = 21;

					break;
				case FieldType.Binary :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Blob :
					*(short*)((nint)_head + 32) = 12;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Text :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Picture :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Map :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Sound :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Video :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Table :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.Extend :
					*(short*)((nint)_head + 32) = 256;
					*(short*)((nint)_head + 34) = 5;

					break;
				case FieldType.IpAddress :
					*(short*)((nint)_head + 32) = 15;
					*(short*)((nint)_head + 34) = 15;

					break;
			}
		}

		internal void SyncHead()
		{
            if (this._stru != null)
            {
                // Example: with _index 2 the header is the array base plus 2 *
                // sizeof(CFIELD_HEAD), so it tracks whatever array _stru currently points at.
                this._head = (CFIELD_HEAD*)(*(byte**)((nint)_stru + 0x10) + _index * sizeof(CFIELD_HEAD));
                // The preset values follow the slot: taken on first use and after the array moved.
                if (this._presetValues._head != this._head)
                    this._presetValues.AttachHead(this._head);
            }
		}
	}
}
