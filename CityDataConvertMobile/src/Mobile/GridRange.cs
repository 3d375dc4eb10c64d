/*
 * An inclusive block of tile rows and columns; Width and Height count tiles, not distances.
 */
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
			// Both ends count, so columns 3 to 5 give a width of 3.
			get { return MaxCol - MinCol + 1; }
		}

		/// <summary>
		/// 行数。
		/// </summary>
		public int Height
		{
			get { return MaxRow - MinRow + 1; }
		}
	}
}
