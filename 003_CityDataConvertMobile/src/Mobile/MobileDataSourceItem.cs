using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 数据源读出的一个要素。
	/// </summary>
	public class MobileDataSourceItem : IDisposable
	{
		/// <summary>
		/// 读取失败的要素。
		/// </summary>
		public static readonly MobileDataSourceItem Failed = new MobileDataSourceItem();

		private MobileDataSourceItem()
		{
		}

		public long FID { get; private set; }

		/// <summary>
		/// 是注记。
		/// </summary>
		public bool IsAnnotation { get; private set; }

		public ClassGeomType Type { get; private set; }

		public IGeometry Geometry { get; private set; }

		public IGeometrySymbol Symbol { get; private set; }

		/// <summary>
		/// 属性记录。
		/// </summary>
		public Record Attributes { get; private set; }

		/// <summary>
		/// 字段值的文本。
		/// </summary>
		public string GetFieldText(string fieldName)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		public void Dispose()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
