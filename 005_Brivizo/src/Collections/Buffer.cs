/*
 * Keeps the most recent items up to a fixed capacity in a ring: Add writes each item one slot
 * below the previous one, so once the array is full the oldest item is overwritten. The offset
 * field marks the newest item, and the indexer, both CopyTo methods and the enumerator read
 * forward from it. Position 0 is therefore the newest item. Items can only be added or cleared,
 * and Remove throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.Collections
{
    /// <summary>
    /// A fixed size collection. If you add more items than it may contain,
    /// the oldest items are overwritten.
    /// </summary>
    public class Buffer<T> : ICollection<T>
    {
        private T[] buffer;
        /// <summary>
        /// Slot of the most recently added item; moves down by one on each Add and wraps from 0 to
        /// the last slot.
        /// </summary>
        private int offset;
        /// <summary>
        /// Number of live items; it stops growing at Capacity.
        /// </summary>
        private int count;

        public Buffer(int capacity)
        {
            buffer = new T[capacity];
            offset = 0;
            count = 0;
        }

        public void Add(T item)
        {
            // Example with capacity 3: adding A, B and C stores them at slots 2, 1 and 0. Adding D
            // moves offset from 0 to 2 and replaces A, so the read order becomes D, C, B.
            offset--;
            if (offset == -1) 
                offset = Capacity - 1;

            buffer[offset] = item;

            // Once the buffer is full, count stays at Capacity because the write above replaced an
            // old item.
            if(count < Capacity)
                count++;
        }

        #region ICollection implementation

        public void CopyTo(Array array, int destIndex)
        {
            T[] arr = array as T[];

            if (arr == null)
                throw new ArgumentException(
                    string.Format("Array not of type {0}.", typeof(T).ToString()));

            if (destIndex + this.Count > arr.Length)
            {
                throw new IndexOutOfRangeException(
                    "The number of elements in the source Buffer is greater than the " +
                    "available number of elements from index to the end of the destination array.");
            }

            // Copies in index order, newest first, and needs Count free slots from destIndex.
            for (int i = 0; i < this.Count; i++)
            {
                arr[destIndex + i] = this[i];
            }
        }

        public int Count
        {
            get { return count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        object syncRoot = new object();

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        #endregion

        public int Capacity
        {
            get { return buffer.Length; }
        }

        public T this[int index]
        {
            get
            {
                // Reading at or beyond count throws. Otherwise the slot comes from index + offset
                // through Calc.Wrap.
                if(index >= count)
                    throw new ArgumentOutOfRangeException("Index out of range.", "index");

                return buffer[Calc.Wrap(index + offset, Capacity)];
            }
            set
            {   
                buffer[Calc.Wrap(index + offset, Capacity)] = value;
            }
        }

        public void Clear()
        {   
            offset = 0;
            count = 0;

            // Every slot goes back to default(T), so the array keeps no reference to a cleared
            // item.
            for (int i = 0; i < buffer.Length; i++)
            {   
                buffer[i] = default(T);
            }
        }

        public bool Contains(T item)
        {
            return buffer.Contains(item);
        }

        public bool Remove(T item)
        {
            throw new InvalidOperationException("Cannot remove items from Buffers");
        }

        #region ICollection implementation

        public void CopyTo(T[] array, int destIndex)
        {
            if (array == null)
                throw new ArgumentException(
                    string.Format("Array was null.", typeof(T).ToString()));

            if (destIndex + this.Count > array.Length)
            {
                throw new IndexOutOfRangeException(
                    "The number of elements in the source Buffer is greater than the " +
                    "available number of elements from index to the end of the destination array.");
            }

            for (int i = 0; i < this.Count; i++)
            {
                array[destIndex + i] = this[i];
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        #region IEnumerable implementation

        public IEnumerator<T> GetEnumerator()
        {
            // Walks forward from offset for count items and resets curIndex to 0 at the end of the
            // array, so items come newest first.
            for(int curIndex = offset, max = Math.Min(Capacity, count), i = 0; i < max; i++, curIndex++) 
            {
                if(curIndex == Capacity) 
                    curIndex = 0;
                
                yield return buffer[curIndex];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

}
