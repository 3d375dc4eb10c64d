/*
 * Opens a feature class from its handle, builds a spatial filter for envelopes crossing the
 * optional bound plus an optional where clause, and runs the search once in the constructor.
 * GetEnumerator2 then walks the cursor, turning each feature into a MobileDataSourceItem that is
 * also kept in Current. AllocateStruct puts attribute structures in a static dictionary keyed by
 * native handle and shared by all instances under a lock. BuildSQLiteInsertAttributeCommand and
 * FreeStructStatic therefore need only the handle and may be called from any thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace City.Data.Mobile
{
	/// <summary>
	/// 读取一个要素类的矢量和属性。
	/// </summary>
	public class MobileDataSource : IDisposable
	{
		/// <summary>
		/// AllocateStruct 交出的字段结构 (句柄到字段集)。
		/// </summary>
		private static readonly Dictionary<IntPtr, FieldCollection> structs = new Dictionary<IntPtr, FieldCollection>();

		private readonly SpaceClass spaceClass = new SpaceClass();
		private readonly SpatialFilter filter = new SpatialFilter();
		private readonly FeatureCursor cursor;
		private readonly ClassGeomType geomType;
		private readonly bool readGeometry;
		private readonly bool readAttributes;
		private readonly string[] labelFields;
		private MobileDataSourceItem current = null;

		/// <summary>
		/// 查询要素类。
		/// </summary>
		/// <param name="xclsHandle">要素类 (MapLayer.XClsHandle)。</param>
		/// <param name="bound">查询范围，为 null 时查询全部。</param>
		/// <param name="whereClause">属性条件，可为 null。</param>
		/// <param name="readGeometry">读取几何和符号。</param>
		/// <param name="readAttributes">读取属性。</param>
		/// <param name="labelFields">动态注记的字段，可为 null。</param>
		public MobileDataSource(IntPtr xclsHandle, Envelope bound, string whereClause, bool readGeometry, bool readAttributes, string[] labelFields)
		{
			this.readGeometry = readGeometry;
			this.readAttributes = readAttributes;
			this.labelFields = labelFields;

			spaceClass.AttachHandle(xclsHandle);
			geomType = spaceClass.GeomType;

			// 与范围相交的要素
			filter.SpatialRel = FilterSpatialRel.EnvelopeCrosses;
			// Without a bound the filter carries no geometry, so the whole class is searched.
			if (bound != null) filter.Geometry = bound;
			if (whereClause != null) filter.WhereClause = whereClause;
			cursor = spaceClass.Search(filter);
		}

		/// <summary>
		/// 当前要素。
		/// </summary>
		public MobileDataSourceItem Current
		{
			get { return current; }
		}

		/// <summary>
		/// 逐个读出查询到的要素; 读不出的要素为 MobileDataSourceItem.Failed。
		/// </summary>
		public IEnumerator<MobileDataSourceItem> GetEnumerator2()
		{
			for (bool found = cursor.MoveFirst(); found; found = cursor.MoveNext())
			{
				try
				{
					IFeature feature = cursor.Current;
					// A null feature or a throwing constructor yields the shared Failed item, so
					// one bad feature does not end the walk.
					current = feature == null ? MobileDataSourceItem.Failed : new MobileDataSourceItem(feature, geomType, readGeometry, readAttributes, labelFields);
				}
				catch (Exception)
				{
					current = MobileDataSourceItem.Failed;
				}

				yield return current;
			}

			// Current goes back to null once the cursor is exhausted.
			current = null;
		}

		/// <summary>
		/// 创建属性转换用的结构，失败时返回 IntPtr.Zero。
		/// </summary>
		public IntPtr AllocateStruct()
		{
			FieldCollection fields;
			try
			{
				fields = spaceClass.GetFields();
			}
			catch (Exception)
			{
				return IntPtr.Zero;
			}

			lock (structs)
			{
				structs[fields.Handle] = fields;
			}

			return fields.Handle;
		}

		public static void FreeStructStatic(IntPtr attributeStruct)
		{
			FieldCollection fields;
			lock (structs)
			{
				// An unknown or already freed handle is ignored, so a second free does nothing.
				if (!structs.TryGetValue(attributeStruct, out fields)) return;
				structs.Remove(attributeStruct);
			}

			fields.Dispose();
		}

		/// <summary>
		/// 生成 INSERT 语句 VALUES 中的属性值部分 (按 fieldIndexs 的顺序，用逗号分开)。
		/// 字段类型决定写法: 字符串加单引号 (引号双写)，时间写成 'yyyy-MM-dd HH:mm:ss'，数值用不变区域性，二进制写成 X'..'，空值为 NULL。
		/// </summary>
		public static string BuildSQLiteInsertAttributeCommand(IntPtr attributeStruct, Record attributes, int[] fieldIndexs)
		{
			FieldCollection fields;
			lock (structs)
			{
				// The indexer throws when the handle was never allocated or has already been
				// freed.
				fields = structs[attributeStruct];
			}

			StringBuilder sql = new StringBuilder();
			foreach (int index in fieldIndexs)
			{
				if (sql.Length > 0) sql.Append(",");

				object value = attributes.GetValue(index);
				if (value == null || value is DBNull)
				{
					sql.Append("NULL");
					continue;
				}

				// The same index picks the value from the record and the type from the structure,
				// so both must describe the same fields.
				switch (fields[index].Type)
				{
					case FieldType.DateTime:
						sql.Append(string.Format(CultureInfo.InvariantCulture, "'{0:yyyy-MM-dd HH:mm:ss}'", value));
						break;
					case FieldType.String:
						// Quotes are doubled, so O'Brien becomes 'O''Brien'.
						sql.Append("'").Append(System.Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''")).Append("'");
						break;
					case FieldType.Binary:
					case FieldType.Blob:
						// Bytes 0x0A, 0xFF become "0A-FF" and then X'0AFF'.
						sql.Append("X'").Append(BitConverter.ToString((byte[])value).Replace("-", "")).Append("'");
						break;
					default:
						// Numbers use the invariant culture, so 3.5 is written as 3.5 and not with
						// a decimal comma.
						sql.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
						break;
				}
			}

			return sql.ToString();
		}

		public void Dispose()
		{
			cursor.Dispose();
			filter.Dispose();
			spaceClass.Dispose();
		}
	}
}
