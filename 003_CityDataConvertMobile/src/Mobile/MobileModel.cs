using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 一个物理级 (或其中一块瓦片范围) 的矢量瓦片模型。
	/// </summary>
	public class MobileModel : IDisposable
	{
		/// <summary>
		/// 初始化一个物理级。
		/// </summary>
		/// <param name="origin">瓦片原点。</param>
		/// <param name="bound">地图范围。</param>
		/// <param name="level">级别。</param>
		/// <param name="symbolize">符号缓冲。</param>
		/// <param name="vectorLocation">矢量位置表。</param>
		public MobileModel(Point2D origin, Envelope bound, short level, MobileSymbolize symbolize, MobileVectorLocation vectorLocation)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 级别。
		/// </summary>
		public short Level { get; private set; }

		/// <summary>
		/// 小于此尺寸的要素被滤掉。
		/// </summary>
		public double FilterSize { get; set; }

		/// <summary>
		/// 建立相邻瓦片之间的连接 (动态排布)。
		/// </summary>
		public bool AllowConnections { get; set; }

		/// <summary>
		/// 图层信息。
		/// </summary>
		public MobileLayerInfo LayerInfo { get; set; }

		public double MinScale
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}

		public double MaxScale
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}

		/// <summary>
		/// 本级的瓦片范围。
		/// </summary>
		public GridRange CurrentRange
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}

		/// <summary>
		/// 已有数据的瓦片数。
		/// </summary>
		public int GridCount
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}

		/// <summary>
		/// 已有数据的瓦片。
		/// </summary>
		public GridId[] GridIds
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}

		/// <summary>
		/// 分配同一级上的一块瓦片范围; range 为 null 时得到空的部分模型。
		/// </summary>
		public MobileModel AllocPartial(GridRange range)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public Envelope GridToRect(GridRange range)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void AppendVector(ClassGeomType type, IGeometry geometry, short layerId, long fid, IGeometrySymbol symbol, double symbolScale, string label)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void AppendAnnotation(IGeometry geometry, short layerId, long fid, IGeometrySymbol symbol, double symbolScale)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void SortVectors()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void BuildConnections(MobileModel previous)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void DropBadConnections()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public byte[] GetPackage(short row, short col)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void FreePackage(short row, short col)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void Dispose()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
