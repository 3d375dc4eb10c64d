using System;

namespace City.Data.Convert.Mobile
{
	/// <summary>
	/// 日志项。
	/// </summary>
	public class MobileConverterLogItem
	{
		/// <summary>
		/// 初始化日志项，记录创建时间。
		/// </summary>
		/// <param name="level">日志等级。</param>
		/// <param name="caption">标题。</param>
		/// <param name="message">详细信息，可为空。</param>
		public MobileConverterLogItem(MobileConverterLogLevel level, string caption, string message)
		{
			Level = level;
			Caption = caption;
			Message = message;
			Time = DateTime.Now;
		}

		/// <summary>
		/// 日志等级。
		/// </summary>
		public readonly MobileConverterLogLevel Level;

		/// <summary>
		/// 标题。
		/// </summary>
		public readonly string Caption;

		/// <summary>
		/// 详细信息。
		/// </summary>
		public readonly string Message;

		/// <summary>
		/// 创建时间。
		/// </summary>
		public readonly DateTime Time;
	}
}
