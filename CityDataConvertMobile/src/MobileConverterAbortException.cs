using System;

namespace City.Data.Convert.Mobile
{
	/// <summary>
	/// 裁剪被用户取消。
	/// </summary>
	public class MobileConverterAbortException : Exception
	{
	}
}
