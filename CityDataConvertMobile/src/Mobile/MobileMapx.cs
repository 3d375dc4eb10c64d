/*
 * Writes the current map as UTF-8 text without a byte order mark: a name line, an extent line,
 * then one line per layer, descending into group layers.
 */
using System.Globalization;
using System.IO;
using System.Text;

using City.Common;

namespace City.Data.Mobile
{
	/// <summary>
	/// 手持端的 mapx 地图文档 (格式见 README)。
	/// </summary>
	public class MobileMapx
	{
		private readonly GisDocument document;

		public MobileMapx(GisDocument document)
		{
			this.document = document;
		}

		/// <summary>
		/// 保存为 mapx 文件。
		/// </summary>
		public void SaveAs(string fileName)
		{
			Map map = document.CurrentMap;
			RectangleD bound = map.Bound;
			StringBuilder text = new StringBuilder();
			text.Append("map ").Append(map.Name).Append("\n");
			// The extent is written as min X, min Y, max X, max Y in the invariant culture.
			text.Append(string.Format(CultureInfo.InvariantCulture, "extent {0} {1} {2} {3}\n", bound.X, bound.Y, bound.X + bound.Width, bound.Y + bound.Height));
			AppendLayers(text, map, "");
			File.WriteAllText(fileName, text.ToString(), new UTF8Encoding(false));
		}

		private static void AppendLayers(StringBuilder text, GroupLayer group, string indent)
		{
			foreach (MapLayer layer in group)
			{
				text.Append(indent).Append(layer.IsGroupLayer ? "group " : "layer ").Append(layer.Name).Append("\n");
				// Each nesting level adds two spaces of indent.
				if (layer.IsGroupLayer) AppendLayers(text, (GroupLayer)layer, indent + "  ");
			}
		}
	}
}
