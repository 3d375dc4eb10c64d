using System;

namespace City.Data.Convert.Mobile
{
	/// <summary>
	/// 裁剪失败，原因已写入日志。
	/// </summary>
	public class MobileConverterFailException : Exception
	{
	}
}
