using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 瓦片行列范围 (包含两端)。
	/// </summary>
	public class GridRange
	{
		public GridRange(short minRow, short minCol, short maxRow, short maxCol)
		{
			MinRow = minRow;
			MinCol = minCol;
			MaxRow = maxRow;
			MaxCol = maxCol;
		}

		public readonly short MinRow;
		public readonly short MinCol;
		public readonly short MaxRow;
		public readonly short MaxCol;

		/// <summary>
		/// 列数。
		/// </summary>
		public int Width
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}

		/// <summary>
		/// 行数。
		/// </summary>
		public int Height
		{
			get { throw new NotImplementedException("A conversion runs end to end"); }
		}
	}
}
