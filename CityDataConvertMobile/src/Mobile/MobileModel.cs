/*
 * Cuts vector features into the square tiles of one level and writes each tile as a binary
 * package. The public constructor works out the tile size and the level's tile range. AllocPartial
 * makes models that share those settings, the symbol buffer and the location table, but keep their
 * own tiles for a sub-range. Pieces are stored under a lock on the tile dictionary. When
 * connections are allowed, BuildConnections and DropBadConnections settle the links between
 * neighbouring tiles before GetPackage serialises a tile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace City.Data.Mobile
{
	/// <summary>
	/// 一个物理级 (或其中一块瓦片范围) 的矢量瓦片模型。
	/// 0 级的一张瓦片盖住地图范围的长边，下一级瓦片边长减半，所以相隔 4 级的瓦片一张分成 16 × 16 张。
	/// 瓦片的行从原点向 Y 增大，列向 X 增大。
	/// </summary>
	public class MobileModel : IDisposable
	{
		/// <summary>
		/// 瓦片显示时的像素边长。
		/// </summary>
		private const int TilePixels = 256;

		/// <summary>
		/// 屏幕上一个像素的米数 (96 DPI)。
		/// </summary>
		private const double PixelMeters = 0.0254 / 96;

		/// <summary>
		/// One feature's share of one tile: its layer, FID, kind, symbol index, scale, label and
		/// point strings.
		/// </summary>
		private sealed class Vector
		{
			public short Layer;
			public long Fid;
			/// <summary>
			/// 0 注记, 1 点, 2 线, 3 区。
			/// </summary>
			public byte Kind;
			public int Symbol;
			public float Scale;
			public string Text;
			public byte[] Style;
			public List<double[]> Parts;
		}

		/// <summary>
		/// 与相邻瓦片共有的要素; 相邻瓦片也收到了这个要素时才得到确认。
		/// </summary>
		private sealed class Link
		{
			public short Layer;
			public long Fid;
			public short Row;
			public short Col;
			public bool Confirmed;
		}

		private sealed class Tile
		{
			public readonly List<Vector> Vectors = new List<Vector>();
			public readonly HashSet<long> Features = new HashSet<long>();
			public readonly List<Link> Links = new List<Link>();
		}

		private readonly double originX;
		private readonly double originY;
		private readonly double tileSize;
		/// <summary>
		/// levelRange covers the whole level and bounds RowOf and ColOf; range is this model's
		/// share, checked by InRange, and null in an empty partial model.
		/// </summary>
		private readonly GridRange levelRange;
		private readonly GridRange range;
		private readonly MobileSymbolize symbolize;
		private readonly MobileVectorLocation vectorLocation;
		/// <summary>
		/// Tiles that hold data, keyed by Key(row, col); accesses lock this dictionary.
		/// </summary>
		private readonly Dictionary<int, Tile> tiles = new Dictionary<int, Tile>();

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
			Level = level;
			originX = origin.X;
			originY = origin.Y;
			// The level 0 tile spans the longer side and each level halves it, so a 1000 × 600
			// bound at level 2 gives 1000 / 4 = 250.
			tileSize = Math.Max(bound.Width, bound.Height) / Math.Pow(2, level);
			this.symbolize = symbolize;
			this.vectorLocation = vectorLocation;

			// With origin (0, 0) and that bound, rows run from 0 to ceil(600 / 250) − 1 = 2 and
			// columns from 0 to 3; Math.Max keeps at least one tile when a maximum sits on a tile
			// edge.
			short minRow = (short)Math.Floor((bound.YMin - originY) / tileSize);
			short minCol = (short)Math.Floor((bound.XMin - originX) / tileSize);
			short maxRow = (short)Math.Max(minRow, Math.Ceiling((bound.YMax - originY) / tileSize) - 1);
			short maxCol = (short)Math.Max(minCol, Math.Ceiling((bound.XMax - originX) / tileSize) - 1);
			levelRange = new GridRange(minRow, minCol, maxRow, maxCol);
			range = levelRange;
		}

		private MobileModel(MobileModel model, GridRange range)
		{
			Level = model.Level;
			// Settings are copied but tiles are not, so a partial model starts with an empty
			// dictionary.
			FilterSize = model.FilterSize;
			AllowConnections = model.AllowConnections;
			LayerInfo = model.LayerInfo;
			originX = model.originX;
			originY = model.originY;
			tileSize = model.tileSize;
			levelRange = model.levelRange;
			symbolize = model.symbolize;
			vectorLocation = model.vectorLocation;
			this.range = range;
		}

		/// <summary>
		/// 级别。
		/// </summary>
		public short Level { get; private set; }

		/// <summary>
		/// 小于此尺寸的要素被滤掉: 外接矩形的长边在本级不到这么多像素的线和区不收。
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

		/// <summary>
		/// 本级显示的最小比例尺 (分母): 瓦片放大到细 4 级的下一物理级之前 (256 像素的瓦片，96 DPI，地图单位为米)。
		/// </summary>
		public double MinScale
		{
			// With a 250 m tile, MaxScale is 250 / 256 / 0.000264583 ≈ 3691 and MinScale is a
			// sixteenth of that, about 231.
			get { return tileSize / 16 / TilePixels / PixelMeters; }
		}

		/// <summary>
		/// 本级显示的最大比例尺 (分母): 瓦片按 256 像素显示时。
		/// </summary>
		public double MaxScale
		{
			get { return tileSize / TilePixels / PixelMeters; }
		}

		/// <summary>
		/// 本级的瓦片范围。
		/// </summary>
		public GridRange CurrentRange
		{
			get { return range; }
		}

		/// <summary>
		/// 已有数据的瓦片数。
		/// </summary>
		public int GridCount
		{
			get { lock (tiles) return tiles.Count; }
		}

		/// <summary>
		/// 已有数据的瓦片。
		/// </summary>
		public GridId[] GridIds
		{
			get
			{
				lock (tiles)
				{
					List<GridId> ids = new List<GridId>();
					foreach (int key in tiles.Keys)
					{
						GridId id;
						id.Row = (short)(key >> 16);
						id.Col = (short)key;
						ids.Add(id);
					}
					return ids.ToArray();
				}
			}
		}

		/// <summary>
		/// 分配同一级上的一块瓦片范围; range 为 null 时得到空的部分模型。
		/// </summary>
		public MobileModel AllocPartial(GridRange range)
		{
			return new MobileModel(this, range);
		}

		public Envelope GridToRect(GridRange range)
		{
			// Bounds are inclusive, so the far edges use MaxCol + 1 and MaxRow + 1: rows 1 to 2 of
			// column 0 with 250-unit tiles give (0, 250) to (250, 750).
			return new Envelope(originX + range.MinCol * tileSize, originY + range.MinRow * tileSize, originX + (range.MaxCol + 1) * tileSize, originY + (range.MaxRow + 1) * tileSize);
		}

		public void AppendVector(ClassGeomType type, IGeometry geometry, short layerId, long fid, IGeometrySymbol symbol, double symbolScale, string label)
		{
			List<double[]> parts = GetParts(geometry);
			if (parts.Count < 1) return;

			double minX = double.MaxValue, minY = double.MaxValue, maxX = -double.MaxValue, maxY = -double.MaxValue;
			foreach (double[] part in parts)
			{
				for (int i = 0; i + 1 < part.Length; i += 2)
				{
					minX = Math.Min(minX, part[i]);
					maxX = Math.Max(maxX, part[i]);
					minY = Math.Min(minY, part[i + 1]);
					maxY = Math.Max(maxY, part[i + 1]);
				}
			}
			// When no part has a full coordinate pair, the bounds stay inverted and the feature is
			// dropped.
			if (minX > maxX) return;

			// FilterSize is measured in pixels of a 256-pixel tile: FilterSize 2 with a 256-unit
			// tile drops lines and areas whose longer side is under 2 units, and points are never
			// filtered.
			if (type != ClassGeomType.Point && Math.Max(maxX - minX, maxY - minY) < FilterSize * tileSize / TilePixels) return;

			if (range == null) return;

			// 连接要看本范围外相邻的一圈瓦片
			int border = AllowConnections ? 1 : 0;
			int minRow = Math.Max(RowOf(minY), range.MinRow - border);
			int maxRow = Math.Min(RowOf(maxY), range.MaxRow + border);
			int minCol = Math.Max(ColOf(minX), range.MinCol - border);
			int maxCol = Math.Min(ColOf(maxX), range.MaxCol + border);

			Dictionary<int, List<double[]>> pieces = new Dictionary<int, List<double[]>>();
			if (type == ClassGeomType.Line)
			{
				CutLines(parts, pieces, minRow, minCol, maxRow, maxCol);
			}
			else
			{
				for (int row = minRow; row <= maxRow; row++)
				{
					for (int col = minCol; col <= maxCol; col++)
					{
						double x0 = originX + col * tileSize, y0 = originY + row * tileSize;
						// Areas are clipped to each tile, while anything other than a line or an
						// area keeps its parts unchanged in every tile of the window.
						List<double[]> piece = type == ClassGeomType.Polygon ? ClipRings(parts, x0, y0, x0 + tileSize, y0 + tileSize) : parts;
						if (piece.Count > 0) pieces.Add(Key(row, col), piece);
					}
				}
			}

			// The symbol is added once per call, and every piece shares its index.
			int symbolIndex = symbolize.Add(symbol);
			foreach (KeyValuePair<int, List<double[]>> piece in pieces)
			{
				short row = (short)(piece.Key >> 16), col = (short)piece.Key;
				if (!InRange(row, col)) continue;

				Vector vector = new Vector { Layer = layerId, Fid = fid, Kind = (byte)type, Symbol = symbolIndex, Scale = (float)symbolScale, Text = label, Parts = piece.Value };
				List<Link> links = new List<Link>();
				if (AllowConnections)
				{
					// Links point to the four edge neighbours that also received a piece,
					// including border tiles that another model fills.
					foreach (int side in new int[] { Key(row - 1, col), Key(row + 1, col), Key(row, col - 1), Key(row, col + 1) })
					{
						if (pieces.ContainsKey(side)) links.Add(new Link { Layer = layerId, Fid = fid, Row = (short)(side >> 16), Col = (short)side });
					}
				}
				Add(row, col, vector, links);
			}
		}

		public unsafe void AppendAnnotation(IGeometry geometry, short layerId, long fid, IGeometrySymbol symbol, double symbolScale)
		{
			IPoint point = geometry as IPoint;
			if (point == null || range == null) return;

			// RowOf and ColOf clamp, so an annotation outside the level goes to an edge tile.
			short row = (short)RowOf(point.Y), col = (short)ColOf(point.X);
			if (!InRange(row, col)) return;

			MobileSymbol annotation = MobileSymbol.From(symbol);
			Vector vector = new Vector { Layer = layerId, Fid = fid, Kind = 0, Symbol = -1, Scale = (float)symbolScale, Parts = new List<double[]> { new double[] { point.X, point.Y } } };
			vector.Text = annotation == null ? null : annotation.Text;
			// Annotation bytes are kept only for SymbolType.Unknown; otherwise a zero-filled
			// buffer of sizeof(ANN_STR_INFO) bytes is written.
			vector.Style = annotation != null && annotation.Type == SymbolType.Unknown ? annotation.Bytes : new byte[sizeof(ANN_STR_INFO)];
			Add(row, col, vector, new List<Link>());
		}

		/// <summary>
		/// 瓦片中的矢量按图层、FID 排序。
		/// </summary>
		public void SortVectors()
		{
			lock (tiles)
			{
				foreach (Tile tile in tiles.Values)
				{
					tile.Vectors.Sort((a, b) => a.Layer != b.Layer ? a.Layer.CompareTo(b.Layer) : a.Fid.CompareTo(b.Fid));
				}
			}
		}

		/// <summary>
		/// 与 previous 中的瓦片互相确认连接，然后把本模型中还有连接等着相邻瓦片的瓦片移到 previous。
		/// </summary>
		public void BuildConnections(MobileModel previous)
		{
			lock (tiles)
			lock (previous.tiles)
			{
				foreach (Tile tile in tiles.Values)
				{
					foreach (Link link in tile.Links)
					{
						// A pending link is confirmed when the named tile, in this model or in
						// previous, holds the same layer and FID.
						if (!link.Confirmed) link.Confirmed = Holds(link) || previous.Holds(link);
					}
				}

				foreach (Tile tile in previous.tiles.Values)
				{
					foreach (Link link in tile.Links)
					{
						// Pending links in previous get another chance against the tiles this
						// model holds.
						if (!link.Confirmed) link.Confirmed = Holds(link);
					}
				}

				foreach (int key in new List<int>(tiles.Keys))
				{
					Tile tile = tiles[key];
					// A tile without links passes, since TrueForAll is true on an empty list.
					if (tile.Links.TrueForAll(link => link.Confirmed)) continue;

					tiles.Remove(key);
					previous.tiles[key] = tile;
				}
			}
		}

		/// <summary>
		/// 去掉相邻瓦片一直没有来的连接。
		/// </summary>
		public void DropBadConnections()
		{
			lock (tiles)
			{
				foreach (Tile tile in tiles.Values)
				{
					tile.Links.RemoveAll(link => !link.Confirmed);
				}
			}
		}

		/// <summary>
		/// 瓦片的分包 (格式见 README)，并把其中矢量的位置记入矢量位置表; 没有数据的瓦片返回 null。
		/// </summary>
		public byte[] GetPackage(short row, short col)
		{
			lock (tiles)
			{
				Tile tile;
				if (!tiles.TryGetValue(Key(row, col), out tile)) return null;

				using (MemoryStream stream = new MemoryStream())
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					// The header is Int16 level, row and column, then an Int32 link count and 14
					// bytes per link (Int16 layer, Int64 FID, Int16 row and column), little-endian
					// as BinaryWriter writes them.
					writer.Write(Level);
					writer.Write(row);
					writer.Write(col);

					writer.Write(tile.Links.Count);
					foreach (Link link in tile.Links)
					{
						writer.Write(link.Layer);
						writer.Write(link.Fid);
						writer.Write(link.Row);
						writer.Write(link.Col);
					}

					writer.Write(tile.Vectors.Count);

					foreach (Vector vector in tile.Vectors)
					{
						// Flushing makes stream.Position count every byte written, so the recorded
						// offset is where this vector starts; with no links the first vector
						// starts at 6 + 4 + 4 = 14.
						writer.Flush();
						vectorLocation.Add(vector.Layer, vector.Fid, Level, row, col, (int)stream.Position);

						byte[] text = Encoding.UTF8.GetBytes(vector.Text ?? "");
						writer.Write(vector.Layer);
						writer.Write(vector.Fid);
						writer.Write(vector.Kind);
						writer.Write((byte)(LayerInfo != null && LayerInfo.HasAttributes(vector.Layer) ? 1 : 0));
						writer.Write(vector.Symbol);
						writer.Write(vector.Scale);
						// The length is in UTF-8 bytes, and a null label writes 0.
						writer.Write(text.Length);
						writer.Write(text);
						if (vector.Kind == 0) writer.Write(vector.Style);

						writer.Write(vector.Parts.Count);
						foreach (double[] part in vector.Parts)
						{
							writer.Write(part.Length / 2);
							foreach (double d in part) writer.Write(d);
						}
					}

					writer.Flush();
					return stream.ToArray();
				}
			}
		}

		/// <summary>
		/// 释放瓦片: 它从模型中去掉。
		/// </summary>
		public void FreePackage(short row, short col)
		{
			lock (tiles)
			{
				tiles.Remove(Key(row, col));
			}
		}

		public void Dispose()
		{
			lock (tiles)
			{
				tiles.Clear();
			}
		}

		private static int Key(int row, int col)
		{
			// The row goes in the high 16 bits and the column's 16-bit pattern in the low bits:
			// row 3, column −2 gives 0x0003FFFE, which GridIds reads back as 3 and −2.
			return (row << 16) | (ushort)col;
		}

		/// <summary>
		/// 坐标所在的行 (列)，落在本级范围之外的算作边上的瓦片。
		/// </summary>
		private int RowOf(double y)
		{
			// Coordinates below the level's first row land in MinRow, and those beyond its last
			// row land in MaxRow.
			return (int)Math.Max(levelRange.MinRow, Math.Min(levelRange.MaxRow, Math.Floor((y - originY) / tileSize)));
		}

		private int ColOf(double x)
		{
			return (int)Math.Max(levelRange.MinCol, Math.Min(levelRange.MaxCol, Math.Floor((x - originX) / tileSize)));
		}

		private bool InRange(int row, int col)
		{
			return row >= range.MinRow && row <= range.MaxRow && col >= range.MinCol && col <= range.MaxCol;
		}

		/// <summary>
		/// 把矢量放进瓦片; 瓦片里已有这个要素时不再放 (粗一级的模型会从下面的每一块收到同一要素)。
		/// </summary>
		private void Add(short row, short col, Vector vector, List<Link> links)
		{
			lock (tiles)
			{
				Tile tile;
				if (!tiles.TryGetValue(Key(row, col), out tile))
				{
					tile = new Tile();
					tiles.Add(Key(row, col), tile);
				}
				// A feature already in the tile is ignored, and the links of the rejected vector
				// are not added.
				if (!tile.Features.Add(FeatureKey(vector.Layer, vector.Fid))) return;

				tile.Vectors.Add(vector);
				tile.Links.AddRange(links);
			}
		}

		private static long FeatureKey(short layer, long fid)
		{
			// The layer sits in the top 16 bits, so keys differ for distinct (layer, FID) pairs
			// whose FIDs are non-negative and below 2^48.
			return ((long)layer << 48) ^ fid;
		}

		private bool Holds(Link link)
		{
			Tile tile;
			return tiles.TryGetValue(Key(link.Row, link.Col), out tile) && tile.Features.Contains(FeatureKey(link.Layer, link.Fid));
		}

		/// <summary>
		/// 几何的点串 (x0, y0, x1, y1, ...): 点一个，线一串，区每个环一串。
		/// </summary>
		private static List<double[]> GetParts(IGeometry geometry)
		{
			List<double[]> parts = new List<double[]>();
			IPoint point = geometry as IPoint;
			IPolygon polygon = geometry as IPolygon;
			ICurve curve = geometry as ICurve;

			// Points, then polygons, then curves are tried; any other geometry gives no parts.
			if (point != null)
			{
				parts.Add(new double[] { point.X, point.Y });
			}
			else if (polygon != null)
			{
				foreach (Ring ring in polygon.Rings) parts.Add(GetVertices(ring));
			}
			else if (curve != null)
			{
				parts.Add(GetVertices(curve));
			}

			return parts;
		}

		private static double[] GetVertices(ICurve curve)
		{
			List<double> xy = new List<double>();
			using (VarLine line = curve.ToVarLine())
			{
				foreach (Point2D point in line.Vertices) AppendPoint(xy, point.X, point.Y);
			}
			return xy.ToArray();
		}

		/// <summary>
		/// 加一个点，与上一个点相同时不加。
		/// </summary>
		private static void AppendPoint(List<double> xy, double x, double y)
		{
			int n = xy.Count;
			// Only consecutive repeats are dropped, so a ring's closing point, which equals the
			// first point, stays.
			if (n >= 2 && xy[n - 2] == x && xy[n - 1] == y) return;
			xy.Add(x);
			xy.Add(y);
		}

		/// <summary>
		/// 线在瓦片的边上切开，每一小段归入它所在的瓦片 (窗口之外的不要); 连续落在同一瓦片的小段连成一串。
		/// </summary>
		private void CutLines(List<double[]> parts, Dictionary<int, List<double[]>> pieces, int minRow, int minCol, int maxRow, int maxCol)
		{
			List<double> cuts = new List<double>();
			foreach (double[] part in parts)
			{
				int runKey = 0;
				List<double> run = null;
				for (int i = 0; i + 3 < part.Length; i += 2)
				{
					double ax = part[i], ay = part[i + 1], dx = part[i + 2] - ax, dy = part[i + 3] - ay;
					cuts.Clear();
					// Segment parameters 0 and 1 plus every crossing of a tile edge, once sorted,
					// split the segment into intervals that each lie in one tile.
					cuts.Add(0);
					cuts.Add(1);
					AddCuts(cuts, ax, dx, originX);
					AddCuts(cuts, ay, dy, originY);
					cuts.Sort();

					for (int k = 0; k + 1 < cuts.Count; k++)
					{
						// The midpoint picks the tile, so an interval ending on an edge is not
						// assigned to the neighbour.
						double t = (cuts[k] + cuts[k + 1]) / 2;
						int row = RowOf(ay + t * dy), col = ColOf(ax + t * dx);
						// Leaving the run's tile closes the run, even when the next interval falls
						// outside the window.
						if (run != null && Key(row, col) != runKey)
						{
							EndRun(pieces, runKey, run);
							run = null;
						}
						if (row < minRow || row > maxRow || col < minCol || col > maxCol) continue;

						if (run == null)
						{
							run = new List<double>();
							runKey = Key(row, col);
							// A new run starts at its interval's start point, and later intervals
							// add only their end point.
							AppendPoint(run, ax + cuts[k] * dx, ay + cuts[k] * dy);
						}
						AppendPoint(run, ax + cuts[k + 1] * dx, ay + cuts[k + 1] * dy);
					}
				}
				if (run != null) EndRun(pieces, runKey, run);
			}
		}

		/// <summary>
		/// 从 a 走 d 时穿过的瓦片边 (只看一个坐标) 在这一段上的位置 (0 到 1)。
		/// </summary>
		private void AddCuts(List<double> cuts, double a, double d, double origin)
		{
			double from = (a - origin) / tileSize, to = (a + d - origin) / tileSize;
			// With origin 0 and 250-unit tiles, x from 100 to 600 gives cuts 0.3 and 0.8; when d
			// is 0, from equals to, so the loop adds nothing and never divides by zero.
			for (double k = Math.Floor(Math.Min(from, to)) + 1; k < Math.Max(from, to); k++)
			{
				cuts.Add((origin + k * tileSize - a) / d);
			}
		}

		private static void EndRun(Dictionary<int, List<double[]>> pieces, int key, List<double> run)
		{
			if (run.Count < 4) return;

			List<double[]> piece;
			if (!pieces.TryGetValue(key, out piece))
			{
				piece = new List<double[]>();
				pieces.Add(key, piece);
			}
			piece.Add(run.ToArray());
		}

		/// <summary>
		/// 区的各环在矩形内的部分 (Sutherland-Hodgman); 面积为 0 的环不要。
		/// </summary>
		private static List<double[]> ClipRings(List<double[]> parts, double x0, double y0, double x1, double y1)
		{
			List<double[]> result = new List<double[]>();
			foreach (double[] part in parts)
			{
				double[] ring = part;
				// 依次裁去左、右、下、上四边之外
				for (int edge = 0; edge < 4 && ring.Length >= 6; edge++)
				{
					List<double> output = new List<double>();
					int n = ring.Length / 2;
					for (int i = 0; i < n; i++)
					{
						double ax = ring[2 * ((i + n - 1) % n)], ay = ring[2 * ((i + n - 1) % n) + 1], bx = ring[2 * i], by = ring[2 * i + 1];
						double da = Inside(edge, ax, ay, x0, y0, x1, y1), db = Inside(edge, bx, by, x0, y0, x1, y1);
						if ((da >= 0) != (db >= 0))
						{
							// Here da and db lie on opposite sides of the edge, so t is between 0
							// and 1 and the divisor is non-zero.
							double t = da / (da - db);
							AppendPoint(output, ax + t * (bx - ax), ay + t * (by - ay));
						}
						// A vertex exactly on the edge counts as inside.
						if (db >= 0) AppendPoint(output, bx, by);
					}
					ring = output.ToArray();
				}

				double area = 0;
				for (int i = 0, n = ring.Length / 2; i < n; i++)
				{
					int j = (i + 1) % n;
					// This shoelace sum is twice the signed area, and only whether it is zero
					// matters.
					area += ring[2 * i] * ring[2 * j + 1] - ring[2 * j] * ring[2 * i + 1];
				}
				if (ring.Length >= 6 && area != 0) result.Add(ring);
			}
			return result;
		}

		/// <summary>
		/// 点在矩形某一边内侧的距离 (在边外为负)。
		/// </summary>
		private static double Inside(int edge, double x, double y, double x0, double y0, double x1, double y1)
		{
			switch (edge)
			{
				case 0: return x - x0;
				case 1: return x1 - x;
				case 2: return y - y0;
				default: return y1 - y;
			}
		}
	}
}
