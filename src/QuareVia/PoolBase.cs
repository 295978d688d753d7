using System.Collections.Generic;

namespace QuareVia
{
	/// <summary>
	/// Pool of reusable items. Subclasses make new items in ExpandPool and hand each one to Return;
	/// Take grows the pool by the expand size whenever it runs empty.
	/// </summary>
	public abstract class PoolBase<T> where T : class
	{
		private string m_poolName;

		private Stack<T> m_items = new Stack<T>();

		private int m_expandSize;

		public string poolName
		{
			get
			{
				return m_poolName;
			}
		}

		public PoolBase(string poolName)
		{
			m_poolName = poolName;
		}

		public void InitializePool(int initialSize, int expandSize)
		{
			m_expandSize = expandSize;
			ExpandPool(initialSize);
		}

		/// <summary>
		/// The last item returned is the first taken.
		/// </summary>
		public T Take()
		{
			if (m_items.Count < 1)
			{
				ExpandPool(m_expandSize);
			}
			return m_items.Pop();
		}

		public virtual void Return(T item)
		{
			m_items.Push(item);
		}

		protected abstract void ExpandPool(int count);
	}
}
