namespace VeldeNia.Common
{
	/// <summary>
	/// Fixed-capacity list; Add drops the oldest element when full. Index 0 is the oldest.
	/// </summary>
	public class CircularList<T>
	{
		T[] items;
		int start;

		public int Count { get; private set; }

		public CircularList(int capacity) {
			items = new T[capacity];
		}

		public void Add(T item) {
			if(Count < items.Length) {
				items[(start + Count++) % items.Length] = item;
			} else {
				items[start] = item;
				start = (start + 1) % items.Length;
			}
		}

		public T this[int index] {
			get {
				if(index < 0 || index >= Count) throw new System.ArgumentOutOfRangeException("index");
				return items[(start + index) % items.Length];
			}
		}
	}
}
