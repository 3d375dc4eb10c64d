using System;
using System.Collections.Generic;

namespace City.Data.Mobile
{
	/// <summary>
	/// 读取一个要素类的矢量和属性。
	/// </summary>
	public class MobileDataSource : IDisposable
	{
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
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 当前要素。
		/// </summary>
		public MobileDataSourceItem Current
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}

		public IEnumerator<MobileDataSourceItem> GetEnumerator2()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 创建属性转换用的结构，失败时返回 IntPtr.Zero。
		/// </summary>
		public IntPtr AllocateStruct()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public static void FreeStructStatic(IntPtr attributeStruct)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 生成 INSERT 语句 VALUES 中的属性值部分 (按 fieldIndexs 的顺序，用逗号分开)。
		/// </summary>
		public static string BuildSQLiteInsertAttributeCommand(IntPtr attributeStruct, Record attributes, int[] fieldIndexs)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void Dispose()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
