using System;

using City.Common;

namespace City.Data.Mobile
{
	/// <summary>
	/// 手持端的 mapx 地图文档。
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
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
