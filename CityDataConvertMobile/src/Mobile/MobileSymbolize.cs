using System;
using System.Collections.Generic;
using System.IO;

namespace City.Data.Mobile
{
	/// <summary>
	/// 符号缓冲: 收集裁剪中用到的点、线、区符号。
	/// 每种符号各一个缓冲: 个数和每条记录的字节数 (Int32，小端)，然后按编号排列的符号记录。
	/// </summary>
	public class MobileSymbolize : IDisposable
	{
		private readonly List<byte[]>[] symbols = { new List<byte[]>(), new List<byte[]>(), new List<byte[]>() };
		private readonly Dictionary<string, int>[] indexes = { new Dictionary<string, int>(), new Dictionary<string, int>(), new Dictionary<string, int>() };

		/// <summary>
		/// 符号在它那种符号缓冲中的编号，同样的符号只收一次; 没有符号或不是点、线、区符号时为 -1。
		/// </summary>
		internal int Add(IGeometrySymbol symbol)
		{
			MobileSymbol copy = MobileSymbol.From(symbol);
			if (copy == null) return -1;

			int kind;
			switch (copy.Type)
			{
				case SymbolType.Point: kind = 0; break;
				case SymbolType.LineStyle: kind = 1; break;
				case SymbolType.Pattern: kind = 2; break;
				default: return -1;
			}

			string key = System.Convert.ToBase64String(copy.Bytes);
			lock (symbols)
			{
				int index;
				if (!indexes[kind].TryGetValue(key, out index))
				{
					index = symbols[kind].Count;
					symbols[kind].Add(copy.Bytes);
					indexes[kind].Add(key, index);
				}
				return index;
			}
		}

		private byte[] GetBuffer(int kind, int size)
		{
			lock (symbols)
			{
				using (MemoryStream stream = new MemoryStream())
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(symbols[kind].Count);
					writer.Write(size);
					foreach (byte[] symbol in symbols[kind])
					{
						writer.Write(symbol);
					}
					writer.Flush();
					return stream.ToArray();
				}
			}
		}

		public unsafe byte[] GetPointSymbolBuffer()
		{
			return GetBuffer(0, sizeof(PNTSYMBOL_INFOstruct));
		}

		public unsafe byte[] GetLineSymbolBuffer()
		{
			return GetBuffer(1, sizeof(LINSTYLE_INFOstruct));
		}

		public unsafe byte[] GetPolygonSymbolBuffer()
		{
			return GetBuffer(2, sizeof(PATTERN_INFOstruct));
		}

		public void Dispose()
		{
			lock (symbols)
			{
				foreach (List<byte[]> list in symbols) list.Clear();
				foreach (Dictionary<string, int> index in indexes) index.Clear();
			}
		}
	}
}
