using System;

namespace Pellatia.Online
{
	// A list whose array is open, so that its filled part can be handed on without a copy.
	public class FastList<T>
	{
		public T[] _items;

		public int Count { get; private set; }

		public FastList(int capacity)
		{
			_items = new T[capacity];
		}

		public void Add(T item)
		{
			if (Count == _items.Length)
			{
				Array.Resize(ref _items, Math.Max(4, _items.Length * 2));
			}
			_items[Count++] = item;
		}

		public void Clear()
		{
			Count = 0;
		}
	}
}
