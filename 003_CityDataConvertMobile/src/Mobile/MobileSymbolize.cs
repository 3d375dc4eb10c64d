using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 符号缓冲: 收集裁剪中用到的点、线、区符号。
	/// </summary>
	public class MobileSymbolize : IDisposable
	{
		public byte[] GetPointSymbolBuffer()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public byte[] GetLineSymbolBuffer()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public byte[] GetPolygonSymbolBuffer()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void Dispose()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
