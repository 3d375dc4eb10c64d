/*
 * Wraps a native label-settings object and exposes its text, region, line and point label records
 * as managed properties. Each typed property fetches a record's address through TextInfo,
 * RegLabelInfo, LinLabelInfo or PntLabelInfo and reads or edits one field through that pointer. On
 * a write, it passes the record back through the same property's setter. The wrapped pointer is
 * the only state. Once Dispose or the finalizer has cleared it, reads yield zero, false or an
 * empty string and writes are dropped. LabelExpression feeds LabelItems, which splits the
 * expression into field items, and LabelFields takes their names from those items.
 */
using System;
using System.Runtime.InteropServices;

namespace City.Common
{
	public partial class DynamicLabelInfo : System.IDisposable
	{
		/// <summary>
		/// Every accessor reaches the native label settings through this pointer and tests it for
		/// null first. Once FreeLabelInfo has cleared it, a disposed wrapper makes no further
		/// native calls. Passing a null pointer to the constructor gives the same disposed behavior
		/// from the start.
		/// </summary>
		unsafe global::ILabelInfo *m_pILabelInfo;

		/// <summary>
		/// Wraps a layer's label settings; the object holds its own reference to them.
		/// </summary>
		internal unsafe DynamicLabelInfo(global::ILabelInfo *pILabelInfo)
		{
			m_pILabelInfo = pILabelInfo;
		}

		/// <summary>
		/// Address of the text record; the setter copies a record back into the label settings.
		/// Zero once disposed.
		/// </summary>
		unsafe public IntPtr TextInfo
		{
			get
			{
				if (m_pILabelInfo == null) {return IntPtr.Zero;}
				// The native call returns the record's address, and wrapping it in IntPtr lets
				// callers without unsafe code hold it. The typed properties below cast it back to
				// LABEL_STR_INFO*.
				return new IntPtr(Module1.LabelInfo_GetTextInfo(m_pILabelInfo));
			}

			set
			{
				// The IntPtr is cast to LABEL_STR_INFO* as it stands, so a non-zero value must
				// point at a record of that layout. IntPtr.Zero arrives as a null pointer.
				if (m_pILabelInfo != null) {Module1.LabelInfo_SetTextInfo(m_pILabelInfo, (LABEL_STR_INFO *)value.ToPointer());}
			}
		}

		/// <summary>
		/// Follows the TextInfo pattern for the region-label record: its address on read, a
		/// REG_LABEL_INFO* write-back on set, and IntPtr.Zero once disposed.
		/// </summary>
		unsafe public IntPtr RegLabelInfo
		{
			get
			{
				if (m_pILabelInfo == null) {return IntPtr.Zero;}
				return new IntPtr(Module1.LabelInfo_GetRegInfo(m_pILabelInfo));
			}

			set
			{
				if (m_pILabelInfo != null) {Module1.LabelInfo_SetRegInfo(m_pILabelInfo, (REG_LABEL_INFO *)value.ToPointer());}
			}
		}

		/// <summary>
		/// Follows the TextInfo pattern for the line-label record, cast to LIN_LABEL_INFO* on set.
		/// </summary>
		unsafe public IntPtr LinLabelInfo
		{
			get
			{
				if (m_pILabelInfo == null) {return IntPtr.Zero;}
				return new IntPtr(Module1.LabelInfo_GetLinInfo(m_pILabelInfo));
			}

			set
			{
				if (m_pILabelInfo != null) {Module1.LabelInfo_SetLinInfo(m_pILabelInfo, (LIN_LABEL_INFO *)value.ToPointer());}
			}
		}

		/// <summary>
		/// Follows the TextInfo pattern for the point-label record, cast to PNT_LABEL_INFO* on set.
		/// </summary>
		unsafe public IntPtr PntLabelInfo
		{
			get
			{
				if (m_pILabelInfo == null) {return IntPtr.Zero;}
				return new IntPtr(Module1.LabelInfo_GetPntInfo(m_pILabelInfo));
			}

			set
			{
				if (m_pILabelInfo != null) {Module1.LabelInfo_SetPntInfo(m_pILabelInfo, (PNT_LABEL_INFO *)value.ToPointer());}
			}
		}

		unsafe private void FreeLabelInfo()
		{
			// Releasing and clearing together make the release happen at most once. Dispose
			// followed by the finalizer, or two Dispose calls, find the pointer null and do
			// nothing.
			if (m_pILabelInfo != null)
			{
				Module1.LabelInfo_Release(m_pILabelInfo);
				// Clearing the field turns every later getter into a zero, false or empty read and
				// every setter into a no-op.
				m_pILabelInfo = null;
			}
		}

		~DynamicLabelInfo()
		{
			// Passes false, so this path only releases the native reference. It runs only if
			// Dispose was never called, because Dispose suppresses finalization.
			this.Dispose(false);
		}

		private void Destroy()
		{
			// Destroy and the finalizer path both end in FreeLabelInfo, so disposal and
			// finalization release the same single reference.
			FreeLabelInfo();
		}

		unsafe public string LabelExpression
		{
			get
			{
				string labelExpression;

				// Goes through TextInfo rather than the field, so a disposed wrapper yields a null
				// pointer here and the expression reads as "".
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				// Building a string from the record's label pointer reads characters up to the
				// terminating null.
				if (tmp == null) {labelExpression = "";}
				else {labelExpression = new string(tmp->mSzLabel);}

				return labelExpression;
			}
		}

		/// <summary>
		/// The field names of the label expression, in the order of LabelItems.
		/// </summary>
		public string[] LabelFields
		{
			get
			{
				// Each access calls LabelItems, so the expression is read and parsed again every
				// time. A field repeated in the expression appears twice, and an empty pair "{}"
				// contributes an empty name.
				return Array.ConvertAll(LabelItems, item => item.FieldName);
			}
		}

		/// <summary>
		/// One item a field of the expression. The fields stand in braces, several in one pair
		/// separated by '|'; the text before a pair is the prefix of its first field, the text after
		/// the last pair the postfix of the last field: "管径{GJ}mm" gives GJ, "管径" and "mm". Text
		/// with no pair of braces is one field name, as the label parser counts it.
		/// </summary>
		public DynamicLabelItem[] LabelItems
		{
			get
			{
				string text = LabelExpression;
				System.Collections.Generic.List<DynamicLabelItem> items = new System.Collections.Generic.List<DynamicLabelItem>();
				int pos = 0;
				int open, close;
				// The '}' search starts at the '{', so a '}' before it is ordinary text: "x}y{z}"
				// gives field z with prefix "x}y". A '{' with no later '}' ends the loop and stays
				// in the trailing text.
				while ((open = text.IndexOf('{', pos)) >= 0 && (close = text.IndexOf('}', open)) >= 0)
				{
					// Each name between '|' becomes its own item, so "{a||b}" yields three items
					// and the middle one is named "".
					string[] names = text.Substring(open + 1, close - open - 1).Split('|');
					for (int i = 0; i < names.Length; i++)
					{
						DynamicLabelItem item = new DynamicLabelItem();
						item.FieldName = names[i];
						// Only the first name of a pair gets the text since the previous pair.
						// Tracing "A{X|Y}B{Z}C": X gets "A", Y gets "", and Z gets "B". Text
						// between pairs therefore lands on the next pair's first field, never in a
						// postfix.
						item.Prefix = i == 0 ? text.Substring(pos, open - pos) : "";
						item.Postfix = "";
						items.Add(item);
					}
					// Moving past the '}' makes the next IndexOf search, and the next prefix,
					// start right after this pair.
					pos = close + 1;
				}
				if (items.Count > 0)
				{
					// Only the last item gets a postfix. In the trace above Z gets "C", and an
					// unmatched tail such as "{X}mm{" gives X the postfix "mm{".
					items[items.Count - 1].Postfix = text.Substring(pos);
				}
				else if (text.Length > 0)
				{
					DynamicLabelItem item = new DynamicLabelItem();
					// With no complete pair, the whole text, braces included, is the field name:
					// "a{b" gives one item named "a{b". Prefix and Postfix are not set on this
					// item. An empty expression yields an empty array.
					item.FieldName = text;
					items.Add(item);
				}
				return items.ToArray();
			}
		}

		unsafe public float Width
		{
			get
			{
				float width;

				// Every typed getter has this shape: fetch the record through TextInfo, return 0
				// when it is null because the wrapper is disposed, otherwise read one field.
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {width = 0.0f;}
				else {width = tmp->mNWidth;}

				return width;
			}

			set
			{
				// Every typed setter edits the field through the fetched pointer, then assigns the
				// same pointer back to TextInfo. That hands the edited record to
				// LabelInfo_SetTextInfo; without the assignment the change stays only in the
				// returned record. On a disposed wrapper the write is skipped silently.
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNWidth = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public float Height
		{
			get
			{
				float height;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				// Height is backed by mNLength, while Width uses mNWidth.
				if (tmp == null) {height = 0.0f;}
				else {height = tmp->mNLength;}

				return height;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNLength = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public float Space
		{
			get
			{
				float space;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {space = 0.0f;}
				else {space = tmp->mNSpace;}

				return space;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNSpace = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public float Fontang
		{
			get
			{
				float fontang;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {fontang = 0.0f;}
				else {fontang = tmp->mNFontang;}

				return fontang;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNFontang = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public float Strang
		{
			get
			{
				float strang;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {strang = 0.0f;}
				else {strang = tmp->mNStrang;}

				return strang;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNStrang = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public float Backexp
		{
			get
			{
				float backexp;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {backexp = 0.0f;}
				else {backexp = tmp->mNBackexp;}

				return backexp;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNBackexp = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 TextAlignment
		{
			get
			{
				Int16 textAlignment;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {textAlignment = 0;}
				else {textAlignment = tmp->mShortZt;}

				return textAlignment;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mShortZt = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public int Iclr
		{
			get
			{
				int iclr;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {iclr = 0;}
				else {iclr = tmp->mNIclr;}

				return iclr;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNIclr = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public int Backclr
		{
			get
			{
				int backclr;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {backclr = 0;}
				else {backclr = tmp->mNBackclr;}

				return backclr;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNBackclr = value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 ItalicFlag
		{
			get
			{
				System.Int16 italicFlag;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {italicFlag = 0;}
				else {italicFlag = tmp->mCIfnx;}

				return italicFlag;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					// The cast to sbyte keeps only the low byte in the default unchecked context,
					// so setting 200 stores -56 and the getter then returns -56. Values from -128
					// to 127 round-trip unchanged. HorizontalPlacement, Ovprnt and Fillflg cast
					// the same way.
					tmp->mCIfnx = (sbyte)value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 HorizontalPlacement
		{
			get
			{
				System.Int16 horizontalPlacement;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {horizontalPlacement = 0;}
				else {horizontalPlacement = tmp->mCHvpl;}

				return horizontalPlacement;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mCHvpl = (sbyte)value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 Ovprnt
		{
			get
			{
				System.Int16 ovprnt;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {ovprnt = 0;}
				else {ovprnt = tmp->mCAllow;}

				return ovprnt;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mCAllow = (sbyte)value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 Fillflg
		{
			get
			{
				Int16 fillflg;

				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {fillflg = 0;}
				else {fillflg = tmp->mCFill;}

				return fillflg;
			}

			set
			{
				LABEL_STR_INFO *tmp = (LABEL_STR_INFO *)TextInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mCFill = (sbyte)value;
					TextInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public bool RegTryLabelOutside
		{
			[return:MarshalAs(UnmanagedType.U1)]get
			{
				bool regTryLabelOutside;

				// Region-label properties follow the same fetch, edit and write-back shape against
				// RegLabelInfo instead of TextInfo.
				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				if (tmp == null) {regTryLabelOutside = false;}
				else {if (tmp->mBTryLabelOutside != 0) {regTryLabelOutside = true;} else {regTryLabelOutside = false;}}

				return regTryLabelOutside;
			}

			[param:MarshalAs(UnmanagedType.U1)]set
			{
				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					// Stores 1 or 0, while the getter treats any non-zero stored value as true.
					if (value){tmp->mBTryLabelOutside = 1;} else {tmp->mBTryLabelOutside = 0;}
					RegLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public bool RegLabelLimitRegion
		{
			[return:MarshalAs(UnmanagedType.U1)]get
			{
				bool regLabelLimitRegion;

				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				if (tmp == null) {regLabelLimitRegion = false;}
				else {if (tmp->mBLimitRegion != 0) {regLabelLimitRegion = true;} else { regLabelLimitRegion = false;}}

				return regLabelLimitRegion;
			}

			[param:MarshalAs(UnmanagedType.U1)]set
			{
				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					if (value){tmp->mBLimitRegion = 1;} else {tmp->mBLimitRegion = 0;}
					RegLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public int RegLabelLimitRegionArea
		{
			get
			{
				int regLabelLimitRegionArea;

				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				if (tmp == null) {regLabelLimitRegionArea = 0;}
				else {regLabelLimitRegionArea = tmp->mNKeepRegion;}

				return regLabelLimitRegionArea;
			}

			set
			{
				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mNKeepRegion = value;
					RegLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 RegLabelRepeatType
		{
			get
			{
				System.Int16 regLabelRepeatType;

				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				// The getter casts to byte before widening, so the stored value reads as 0 to 255.
				// Setting 200 stores -56 and reads back 200, while setting -1 reads back 255.
				// Unlike ItalicFlag, negative values do not round-trip.
				if (tmp == null) {regLabelRepeatType = 0;}
				else {regLabelRepeatType = (byte)tmp->mCSection;}

				return regLabelRepeatType;
			}

			set
			{
				REG_LABEL_INFO *tmp = (REG_LABEL_INFO *)RegLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mCSection = (sbyte)value;
					RegLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public double LinLabelOffset
		{
			get
			{
				double linLabelOffset;

				// Line-label properties follow the same pattern against LinLabelInfo: 0 when
				// disposed, and a field write plus a LinLabelInfo write-back on set.
				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {linLabelOffset = 0.0d;}
				else {linLabelOffset = tmp->mDOffset;}

				return linLabelOffset;
			}

			set
			{
				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mDOffset = value;
					LinLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 LinLabelRestrictType
		{
			get
			{
				System.Int16 linLabelRestrictType;

				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {linLabelRestrictType = 0;}
				else {linLabelRestrictType = tmp->mCRestrict;}

				return linLabelRestrictType;
			}

			set
			{
				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mCRestrict = value;
					LinLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 LinLabelSpreadType
		{
			get
			{
				System.Int16 linLabelSpreadType;

				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {linLabelSpreadType = 0;}
				else {linLabelSpreadType = tmp->mCSpread;}

				return linLabelSpreadType;
			}

			set
			{
				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mCSpread = value;
					LinLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public System.Int16 LinLabelRepeatType
		{
			get
			{
				System.Int16 linLabelRepeatType;

				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {linLabelRepeatType = 0;}
				else {linLabelRepeatType = tmp->mCRepeat;}

				return linLabelRepeatType;
			}

			set
			{
				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mCRepeat = value;
					LinLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public double LinLabelInterval
		{
			get
			{
				double linLabelInterval;

				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {linLabelInterval = 0.0d;}
				else {linLabelInterval = tmp->mDInterval;}

				return linLabelInterval;
			}

			set
			{
				LIN_LABEL_INFO *tmp = (LIN_LABEL_INFO *)LinLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mDInterval = value;
					LinLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public double PntLabelOffset
		{
			get
			{
				double pntLabelOffset;

				PNT_LABEL_INFO *tmp = (PNT_LABEL_INFO *)PntLabelInfo.ToPointer();
				// PntLabelOffset is backed by mDLength; point-label properties write back through
				// PntLabelInfo.
				if (tmp == null) {pntLabelOffset = 0.0d;}
				else {pntLabelOffset = tmp->mDLength;}

				return pntLabelOffset;
			}

			set
			{
				PNT_LABEL_INFO *tmp = (PNT_LABEL_INFO *)PntLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mDLength = value;
					PntLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public bool PntLabelAvoidPoint
		{
			[return:MarshalAs(UnmanagedType.U1)]get
			{
				bool pntLabelAvoidPoint;

				PNT_LABEL_INFO *tmp = (PNT_LABEL_INFO *)PntLabelInfo.ToPointer();
				if (tmp == null) {pntLabelAvoidPoint = false;}
				else {pntLabelAvoidPoint = tmp->mBAvoidPoint != 0;}

				return pntLabelAvoidPoint;
			}

			[param:MarshalAs(UnmanagedType.U1)]set
			{
				PNT_LABEL_INFO *tmp = (PNT_LABEL_INFO *)PntLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					// Stores 1 or 0, while the getter treats any non-zero byte as true.
					tmp->mBAvoidPoint = value ? (byte)1 : (byte)0;
					PntLabelInfo = new IntPtr(tmp);
				}
			}
		}

		unsafe public bool PntLabelFollowPoint
		{
			[return:MarshalAs(UnmanagedType.U1)]get
			{
				bool pntLabelFollowPoint;

				PNT_LABEL_INFO *tmp = (PNT_LABEL_INFO *)PntLabelInfo.ToPointer();
				if (tmp == null) {pntLabelFollowPoint = false;}
				else {pntLabelFollowPoint = tmp->mBFollowPoint != 0;}

				return pntLabelFollowPoint;
			}

			[param:MarshalAs(UnmanagedType.U1)]set
			{
				PNT_LABEL_INFO *tmp = (PNT_LABEL_INFO *)PntLabelInfo.ToPointer();
				if (tmp == null) {}
				else 
				{
					tmp->mBFollowPoint = value ? (byte)1 : (byte)0;
					PntLabelInfo = new IntPtr(tmp);
				}
			}
		}
		
		
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches end in FreeLabelInfo, with disposing adding only the Destroy step. A
			// subclass overriding this must call the base method for the native reference to be
			// released.
			if (disposing)
			{
				Destroy();
			}
			else
			{
				FreeLabelInfo();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Suppressing finalization after the release keeps the finalizer from running. Even if
			// it did run, the null check in FreeLabelInfo prevents a second release.
			GC.SuppressFinalize(this);
		}

	}
}
