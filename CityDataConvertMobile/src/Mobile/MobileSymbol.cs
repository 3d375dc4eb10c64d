using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace City.Data.Mobile
{
	/// <summary>
	/// 要素符号的副本: 点、线、区符号的原样记录 (PNTSYMBOL_INFOstruct、LINSTYLE_INFOstruct、
	/// PATTERN_INFOstruct)，或注记的文本和 ANN_STR_INFO。读出要素时复制，裁剪线程不再碰引擎的内存。
	/// </summary>
	internal sealed class MobileSymbol : IGeometrySymbol
	{
		private MobileSymbol(SymbolType type, byte[] bytes, string text)
		{
			Type = type;
			Bytes = bytes;
			Text = text;
		}

		/// <summary>
		/// 注记为 SymbolType.Unknown。
		/// </summary>
		public SymbolType Type { get; private set; }

		public byte[] Bytes { get; private set; }

		/// <summary>
		/// 注记的文本; 其他符号为 null。
		/// </summary>
		public string Text { get; private set; }

		/// <summary>
		/// 复制 City.Data 的点、线、区符号; 其他符号返回 null。
		/// </summary>
		public static unsafe MobileSymbol From(IGeometrySymbol symbol)
		{
			MobileSymbol copy = symbol as MobileSymbol;
			if (copy != null || symbol == null) return copy;

			int size;
			switch (symbol.Type)
			{
				case SymbolType.Point: size = sizeof(PNTSYMBOL_INFOstruct); break;
				case SymbolType.LineStyle: size = sizeof(LINSTYLE_INFOstruct); break;
				case SymbolType.Pattern: size = sizeof(PATTERN_INFOstruct); break;
				default: return null;
			}

			byte[] bytes = new byte[size];
			Marshal.Copy(((IHandleWrapper)symbol).Handle, bytes, 0, size);
			return new MobileSymbol(symbol.Type, bytes, null);
		}

		public static unsafe MobileSymbol From(TextAnnotation annotation)
		{
			byte[] bytes = new byte[sizeof(ANN_STR_INFO)];
			Marshal.Copy(new IntPtr(annotation._annStrInfo), bytes, 0, bytes.Length);
			return new MobileSymbol(SymbolType.Unknown, bytes, annotation.Text);
		}

		public Bitmap ToBitmap(Size size)
		{
			throw new NotSupportedException();
		}

		public void ToBitmap(Bitmap bitMap)
		{
			throw new NotSupportedException();
		}
	}
}
