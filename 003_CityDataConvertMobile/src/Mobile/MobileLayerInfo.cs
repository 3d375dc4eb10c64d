using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 图层信息: 哪些图层带有属性。
	/// </summary>
	public class MobileLayerInfo
	{
		public void Set(short layerId, bool hasAttributes)
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
