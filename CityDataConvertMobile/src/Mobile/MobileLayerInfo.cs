/*
 * Maps layer IDs to whether each layer carries attributes, under a lock so that pipeline threads
 * can set and read it at the same time.
 */
using System.Collections.Generic;

namespace City.Data.Mobile
{
	/// <summary>
	/// 图层信息: 哪些图层带有属性。
	/// </summary>
	public class MobileLayerInfo
	{
		private readonly Dictionary<short, bool> attributes = new Dictionary<short, bool>();

		public void Set(short layerId, bool hasAttributes)
		{
			lock (attributes)
			{
				attributes[layerId] = hasAttributes;
			}
		}

		/// <summary>
		/// 图层带有属性 (没有设置过的图层不带)。
		/// </summary>
		internal bool HasAttributes(short layerId)
		{
			bool hasAttributes;
			lock (attributes)
			{
				// A layer that was never set yields false.
				attributes.TryGetValue(layerId, out hasAttributes);
			}
			return hasAttributes;
		}
	}
}
