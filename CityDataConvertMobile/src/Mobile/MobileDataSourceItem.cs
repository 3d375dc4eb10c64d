/*
 * Copies what the pipeline needs from one feature at read time. That is its ID, geometry type and
 * annotation flag, plus, when asked for, its shape, symbol, label texts and attribute record.
 * Failed is a shared instance with every value at its default. Dispose releases the geometry and
 * the record that the item holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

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

		/// <summary>
		/// Null unless label fields were asked for, in which case GetFieldText returns null for
		/// every name.
		/// </summary>
		private Dictionary<string, string> fieldTexts;

		private MobileDataSourceItem()
		{
		}

		/// <summary>
		/// 取出要素的内容; 符号复制下来，它的编号在裁剪线程里才查。
		/// </summary>
		internal MobileDataSourceItem(IFeature feature, ClassGeomType type, bool readGeometry, bool readAttributes, string[] labelFields)
		{
			FID = feature.OID;
			Type = type;
			IAnnotationFeature annotation = feature as IAnnotationFeature;
			IsAnnotation = annotation != null;

			if (readGeometry)
			{
				Geometry = feature.Shape;

				if (IsAnnotation)
					Symbol = MobileSymbol.From(annotation.Annotation);
				else
					Symbol = MobileSymbol.From(((IGeometryFeature)feature).Symbol);
			}

			if (labelFields != null)
			{
				fieldTexts = new Dictionary<string, string>();
				foreach (string fieldName in labelFields)
				{
					// Values are turned into text with the invariant culture when the item is
					// built.
					fieldTexts[fieldName] = System.Convert.ToString(feature.Record[fieldName], CultureInfo.InvariantCulture);
				}
			}

			// The record is kept for attribute output, and otherwise disposed at once.
			if (readAttributes)
				Attributes = feature.Record;
			else
				feature.Record.Dispose();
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
		/// 字段值的文本 (数据源的动态注记字段之一); 其他字段返回 null。
		/// </summary>
		public string GetFieldText(string fieldName)
		{
			string text = null;
			if (fieldTexts != null) fieldTexts.TryGetValue(fieldName, out text);
			return text;
		}

		public void Dispose()
		{
			IDisposable geometry = Geometry as IDisposable;
			// Only geometries that implement IDisposable are released.
			if (geometry != null) geometry.Dispose();
			if (Attributes != null) Attributes.Dispose();
			Geometry = null;
			Symbol = null;
			Attributes = null;
		}
	}
}
