using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 瓦片分页的压缩。
	/// </summary>
	public static class MobileCompression
	{
		public static byte[] Compress(byte[] buffer, int offset, int count)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
