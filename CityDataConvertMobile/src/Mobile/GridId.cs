namespace City.Data.Mobile
{
	/// <summary>
	/// 瓦片的行列号。
	/// </summary>
	public struct GridId
	{
		public short Row;
		public short Col;
	}
}
