using System;
using System.Collections.Generic;
using System.Threading;

namespace City.Data.Mobile
{
	/// <summary>
	/// 有界的生产者/消费者队列，连接裁剪流水线的各个阶段。
	/// </summary>
	/// <typeparam name="T">队列项。</typeparam>
	public class ConcurrentQueue<T> where T : class
	{
		private readonly int capacity;
		private readonly Queue<T> items = new Queue<T>();
		private bool ended = false;
		private bool broken = false;

		/// <summary>
		/// 初始化队列。
		/// </summary>
		/// <param name="capacity">队列最多容纳的项数。</param>
		public ConcurrentQueue(int capacity)
		{
			this.capacity = capacity;
		}

		/// <summary>
		/// 加入一项; 队列已满时等待。消费者中断队列后返回 false。
		/// </summary>
		public bool Enqueue(T item)
		{
			lock (items)
			{
				while (items.Count >= capacity && !broken)
					Monitor.Wait(items);

				if (broken) return false;

				items.Enqueue(item);
				Monitor.PulseAll(items);
				return true;
			}
		}

		/// <summary>
		/// 输入结束: 取完剩余的项后 Dequeue 返回 null。
		/// </summary>
		public void EnqueueEnd()
		{
			lock (items)
			{
				ended = true;
				Monitor.PulseAll(items);
			}
		}

		/// <summary>
		/// 取出一项; 队列为空时等待。输入结束后返回 null。
		/// </summary>
		public T Dequeue()
		{
			lock (items)
			{
				while (items.Count < 1 && !ended)
					Monitor.Wait(items);

				if (items.Count < 1) return null;

				T item = items.Dequeue();
				Monitor.PulseAll(items);
				return item;
			}
		}

		/// <summary>
		/// 消费者中断队列: 此后 Enqueue 返回 false。
		/// </summary>
		public void DequeueBreak()
		{
			lock (items)
			{
				broken = true;
				Monitor.PulseAll(items);
			}
		}
	}
}
