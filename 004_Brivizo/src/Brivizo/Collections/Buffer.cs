using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.Collections
{
	/// <summary>
	/// Wraps arrays, providing iterators that stop at the last valid element.
	/// </summary>
	public class Buffer<T> : ICollection<T>
	{
		/// <summary>
		/// Backing storage; its length is the fixed capacity, and the buffer never grows once
		/// constructed.
		/// </summary>
		private T[] buffer;
		/// <summary>
		/// Slot of the newest item. Logical index i maps to slot Wrap(i + offset, Capacity), so
		/// older items sit at higher slots, wrapping round.
		/// </summary>
		private int offset;
		/// <summary>
		/// Number of valid items, from 0 up to Capacity. It stops growing once full, and each later
		/// Add overwrites the oldest slot.
		/// </summary>
		private int count;
		/// <summary>
		/// Bumped on every mutation so that live enumerators can detect a change and fail instead
		/// of yielding mixed data.
		/// </summary>
		private int _version;
		private object syncRoot = new Object();

		/// <summary>
		/// Gets the maximum number of elements in the <see cref="Buffer&lt;T&gt;"/>.
		/// </summary>
		public int Capacity
		{
			get { return this.buffer.Length; }
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="Buffer&lt;T&gt;"/>. This property mirrors the same
		/// functionality as <see cref="List&lt;T&gt;.Count"/>.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Gets or sets the element in the buffer at the specified index, with 0 being the newest and
		/// <see cref="Buffer&lt;T&gt;.Count"/> - 1 being the oldest.
		/// </summary>
		public T this[int index]
		{
			get
			{
				// Only the upper bound is checked here. A negative index is passed on to
				// Calc.Wrap, which decides what slot it lands on.
				if (index >= count)
					throw new ArgumentOutOfRangeException("Index out of range.", "index");

				// Example with capacity 4 and offset 3: index 0 reads slot 3 and index 1 wraps
				// round to slot 0.
				return this.buffer[Calc.Wrap(index + offset, Capacity)];
			}
			set
			{
				// The setter has no count check, so an index at or past Count writes a slot that
				// does not yet hold a live item.
				this.buffer[Calc.Wrap(index + offset, Capacity)] = value;
				// Writing through the indexer counts as a mutation, so any open enumerator throws
				// on its next step.
				_version++;
			}
		}

		/// <summary>
		/// Removes all elements from the <see cref="Buffer&lt;T&gt;"/>. This method mirrors the same functionality as
		/// <see cref="List&lt;T&gt;.Clear"/>.
		/// </summary>
		public void Clear()
		{
			offset = 0;
			count = 0;

			// Slots are reset to default so the array stops holding references to removed items,
			// letting them be collected.
			for (int i = 0; i < this.buffer.Length; i++)
			{
				this.buffer[i] = default(T);
			}

			_version++;
		}

		/// <summary>
		/// Determines whether an element is in the <see cref="Buffer&lt;T&gt;"/>. This method mirrors the same functionality as
		/// <see cref="List&lt;T&gt;.Contains"/>.
		/// </summary>
		public bool Contains(T item)
		{
			// This searches only the Count live items, so a default(T) left in an unused slot
			// cannot match.
			for (int i = 0; i < count; i++)
			{
				if (EqualityComparer<T>.Default.Equals(this[i], item))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The buffer cannot have items removed from it. Always throws <see cref="InvalidOperationException"/>.
		/// </summary>
		public bool Remove(T item)
		{
			throw new InvalidOperationException("Cannot remove items from Buffers");
		}

		/// <summary>
		/// Copies the elements of the <see cref="Buffer&lt;T&gt;"/> to an array, starting at a particular index. This method
		/// mirrors <see cref="List&lt;T&gt;.CopyTo(T[], int)"/>.
		/// </summary>
		public void CopyTo(T[] array, int destIndex)
		{
			if (array == null)
			{
				throw new ArgumentException(String.Format("Array was null.", typeof(T).ToString()));
			}
			// Example: with Count 3, destIndex 5 needs array.Length of at least 8. The items are
			// written newest first.
			if (destIndex + Count > array.Length)
			{
				throw new ArgumentOutOfRangeException("The number of elements in the source Buffer is greater than the available "
					+ "number of elements from index to the end of the destination array.");
			}
			for (int i = 0; i < Count; i++)
			{
				array[destIndex + i] = this[i];
			}
		}

		/// <summary>
		/// Copies the elements of the <see cref="Buffer&lt;T&gt;"/> to an array, starting at a specified index. This method
		/// mirrors <see cref="List&lt;T&gt;.CopyTo(Array, int)"/>.
		/// </summary>
		public void CopyTo(Array array, int destIndex)
		{
			// The 'as' cast yields null for both a null array and an array of another element
			// type, so both cases throw here.
			T[] array2 = array as T[];
			if (array2 == null)
			{
				throw new ArgumentException(String.Format("Array not of type {0}.", typeof(T).ToString()));
			}
			if (destIndex + Count > array2.Length)
			{
				throw new ArgumentOutOfRangeException("The number of elements in the source Buffer is greater than the available "
					+ "number of elements from index to the end of the destination array.");
			}
			for (int i = 0; i < Count; i++)
			{
				array2[destIndex + i] = this[i];
			}
		}

		/// <summary>
		/// Gets a value indicating whether access to the <see cref="Buffer&lt;T&gt;"/> is synchronized (thread safe). This will
		/// always return false as this class is not thread-safe.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="Buffer&lt;T&gt;"/> is read-only. This will always be false.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Returns the <see cref="Buffer&lt;T&gt;"/>'s enumerator.
		/// </summary>
		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="Buffer&lt;T&gt;"/>.
		/// </summary>
		public object SyncRoot
		{
			get { return syncRoot; }
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<T>)this).GetEnumerator();
		}

		/// <summary>
		/// Capacity is fixed at this point. A capacity of zero would leave Add with no valid slot
		/// to write to.
		/// </summary>
		public Buffer(int capacity)
		{
			this.buffer = new T[capacity];
			offset = 0;
			this.count = 0;
		}

		/// <summary>
		/// Adds an item to the buffer's pool.
		/// </summary>
		public void Add(T item)
		{
			// Add moves offset backwards so that the new item becomes index 0. Moving from slot 0
			// wraps round to Capacity - 1.
			offset--;
			if (offset == -1)
				offset = Capacity - 1;
			this.buffer[offset] = item;
			// Once the buffer is full, count stays at Capacity and the slot just written held the
			// oldest item, which is dropped.
			if (this.count < this.Capacity)
				this.count++;
			_version++;
		}

		/// <summary>
		/// Iterates over a <see cref="Buffer&lt;T&gt;"/> instance.
		/// </summary>
		public struct Enumerator : IEnumerator<T>, IDisposable
		{
			private Buffer<T> buffer;
			private int index;
			private int version;
			private T current;
			private int curIndex;

			internal Enumerator(Buffer<T> buffer)
			{
				this.buffer = buffer;
				index = 0;
				version = buffer._version;
				this.current = default(T);
				// Enumeration starts at the newest slot and walks upward through the slots,
				// wrapping round at Capacity, which is the same newest-to-oldest order the indexer
				// uses.
				curIndex = buffer.offset;
			}

			public bool MoveNext()
			{
				Buffer<T> localBuffer = buffer;
				// The uint casts make any negative index fail the range test as well. A version
				// mismatch falls through to MoveNextRare, which throws.
				if (version == localBuffer._version && (uint)index < (uint)localBuffer.count)
				{
					// The wrap is checked before the read, because curIndex can equal Capacity
					// after the previous step moved past the last slot.
					if (curIndex == localBuffer.Capacity) curIndex = 0;
					current = localBuffer.buffer[curIndex];
					index++;
					curIndex++;
					return true;
				}
				return MoveNextRare();
			}

			private bool MoveNextRare()
			{
				if (version != buffer._version)
				{
					throw new InvalidOperationException(ResourceString.Get("InvalidOperation_EnumFailedVersion"));
				}
				// Parking index at count + 1 marks the enumerator as finished, which the
				// non-generic Current uses to throw.
				index = buffer.count + 1;
				current = default(T);
				return false;
			}

			/// <summary>
			/// Gets the element at the current position of the enumerator.
			/// </summary>
			public T Current
			{
				get { return current; }
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					// Index 0 means MoveNext has not been called yet, and count + 1 means
					// enumeration has ended. In both cases there is no current item.
					if (index == 0 || index == buffer.count + 1)
					{
						throw new InvalidOperationException(ResourceString.Get("InvalidOperation_EnumOpCantHappen"));
					}
					return Current;
				}
			}

			void IEnumerator.Reset()
			{
				if (version != buffer._version)
				{
					throw new InvalidOperationException(ResourceString.Get("InvalidOperation_EnumFailedVersion"));
				}
				index = 0;
				current = default(T);
				// Reset goes back to the present offset, which is unchanged because the version
				// check above has just passed.
				curIndex = buffer.offset;
			}

			/// <summary>
			/// Disposes the enumerator.
			/// </summary>
			public void Dispose()
			{
			}
		}
	}
}
