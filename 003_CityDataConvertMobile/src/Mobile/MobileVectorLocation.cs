using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 记录每个要素的矢量在瓦片中的位置 (属性表的 GeoOff)。
	/// </summary>
	public class MobileVectorLocation : IDisposable
	{
		public void AddLayer(short layerId)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 要素的位置，没有记录时返回 null。
		/// </summary>
		public byte[] Get(short layerId, long fid)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void Dispose()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
