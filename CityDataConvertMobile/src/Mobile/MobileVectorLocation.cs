using System;
using System.Collections.Generic;
using System.IO;

namespace City.Data.Mobile
{
	/// <summary>
	/// 记录每个要素的矢量在瓦片中的位置 (属性表的 GeoOff)。
	/// 每处位置 10 个字节: 级别、行、列 (Int16) 和矢量在瓦片分包中的字节偏移 (Int32)，小端。
	/// </summary>
	public class MobileVectorLocation : IDisposable
	{
		private readonly Dictionary<short, Dictionary<long, MemoryStream>> layers = new Dictionary<short, Dictionary<long, MemoryStream>>();

		public void AddLayer(short layerId)
		{
			lock (layers)
			{
				if (!layers.ContainsKey(layerId)) layers.Add(layerId, new Dictionary<long, MemoryStream>());
			}
		}

		/// <summary>
		/// 记下要素的一处矢量; 没有加入的图层不记。
		/// </summary>
		internal void Add(short layerId, long fid, short level, short row, short col, int offset)
		{
			lock (layers)
			{
				Dictionary<long, MemoryStream> features;
				if (!layers.TryGetValue(layerId, out features)) return;

				MemoryStream locations;
				if (!features.TryGetValue(fid, out locations))
				{
					locations = new MemoryStream();
					features.Add(fid, locations);
				}

				BinaryWriter writer = new BinaryWriter(locations);
				writer.Write(level);
				writer.Write(row);
				writer.Write(col);
				writer.Write(offset);
			}
		}

		/// <summary>
		/// 要素的位置，没有记录时返回 null。
		/// </summary>
		public byte[] Get(short layerId, long fid)
		{
			lock (layers)
			{
				Dictionary<long, MemoryStream> features;
				MemoryStream locations;
				if (!layers.TryGetValue(layerId, out features) || !features.TryGetValue(fid, out locations)) return null;
				return locations.ToArray();
			}
		}

		public void Dispose()
		{
			lock (layers)
			{
				layers.Clear();
			}
		}
	}
}
