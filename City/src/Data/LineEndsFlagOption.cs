/*
 * Exposes the line-end flag settings of a native LINSTYLE_INFOstruct as read-write properties that
 * go straight through the pointer, so each get or set touches that memory directly.
 */
using System;

namespace City.Data
{
	public class LineEndsFlagOption
	{
		unsafe protected LINSTYLE_INFOstruct *_pLIN_INFO;

        /// <summary>
        /// The caller must pass a pointer that stays valid while this object's properties are used.
        /// </summary>
        unsafe public LineEndsFlagOption(System.IntPtr pLIN_INFO)
        {
            _pLIN_INFO = (LINSTYLE_INFOstruct*)pLIN_INFO;
        }

		public LineViewMode Mode 
		{ 
			get { unsafe { return (City.Data.LineViewMode)_pLIN_INFO->LineEndsFlag.iMode; } } 
			// The value is narrowed to a byte before it is stored.
			set { unsafe { _pLIN_INFO->LineEndsFlag.iMode = (byte)value; } } 
		}

		public int FlagSymbolId 
		{ 
			get { unsafe { return _pLIN_INFO->LineEndsFlag.iSymId; } } 
			set { unsafe { _pLIN_INFO->LineEndsFlag.iSymId = value; } } 
		}

		public int FlagSymbolColor 
		{ 
			get { unsafe { return _pLIN_INFO->LineEndsFlag.iSymColor; } } 
			set { unsafe { _pLIN_INFO->LineEndsFlag.iSymColor = value; } } 
		}


		public double FlagSymbolPenWidth 
		{ 
			get { unsafe { return _pLIN_INFO->LineEndsFlag.iSymPWidth; } } 
			// The value is narrowed to float when stored, so a later read can differ slightly from
			// what was set.
			set { unsafe { _pLIN_INFO->LineEndsFlag.iSymPWidth = (float)value; } } 
		}


		public double FlagSymbolSize 
		{ 
			get { unsafe { return _pLIN_INFO->LineEndsFlag.iSymSize; } } 
			set { unsafe { _pLIN_INFO->LineEndsFlag.iSymSize = (float)value; } } 
		}
	}
}
