using System.IO;
using System.IO.Compression;

namespace City.Data.Mobile
{
	/// <summary>
	/// 瓦片分页的压缩。
	/// </summary>
	public static class MobileCompression
	{
		/// <summary>
		/// 用 deflate (RFC 1951, 不带 zlib 头) 压缩 buffer 中从 offset 起的 count 个字节。
		/// </summary>
		public static byte[] Compress(byte[] buffer, int offset, int count)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (DeflateStream deflate = new DeflateStream(stream, CompressionMode.Compress))
				{
					deflate.Write(buffer, offset, count);
				}

				return stream.ToArray();
			}
		}
	}
}
