using System;

namespace City.Data.Mobile
{
	/// <summary>
	/// 有界的生产者/消费者队列，连接裁剪流水线的各个阶段。
	/// </summary>
	/// <typeparam name="T">队列项。</typeparam>
	public class ConcurrentQueue<T> where T : class
	{
		private readonly int capacity;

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
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 输入结束: 取完剩余的项后 Dequeue 返回 null。
		/// </summary>
		public void EnqueueEnd()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 取出一项; 队列为空时等待。输入结束后返回 null。
		/// </summary>
		public T Dequeue()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}

		/// <summary>
		/// 消费者中断队列: 此后 Enqueue 返回 false。
		/// </summary>
		public void DequeueBreak()
		{
			throw new NotImplementedException("A conversion runs end to end");
		}
	}
}
