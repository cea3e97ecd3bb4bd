using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.Collections
{
	/// <summary>
	/// Typed wrapper over a double[] array. Each element takes 8 bytes.
	/// </summary>
	public class DoubleArray : TypedArray<double>
	{
		/// <summary>
		/// The parameterless constructor leaves arr null, so Length and the indexer throw until
		/// Resize or Set supplies storage.
		/// </summary>
		public DoubleArray() { }

		public DoubleArray(int length)
		{
			this.arr = new double[length];
		}

		public DoubleArray(double[] array)
		{
			// The given array is stored without copying, so changes made through either reference
			// are visible in both.
			this.arr = array;
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			double[] newArray = new double[length];
			if (retainContents && this.arr != null)
			{
				// The copy takes min(new length, old length) elements. Example: shrinking from 10
				// to 4 keeps elements 0 to 3, which is 32 bytes. Growing pads the new tail with
				// zeros.
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);

			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			// The size is everything from byteOffset to the end. Example: with 40 bytes and offset
			// 16, 24 bytes are taken.
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new DoubleArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new DoubleArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new DoubleArray.</param>
		/// <returns>A copy of the specified region of the source DoubleArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// Integer division drops any partial element. Example: 20 bytes gives 2 doubles, and
			// the trailing 4 bytes are not copied.
			DoubleArray result = new DoubleArray(Calc.Floor(byteSize / this.BytesPerElement));
			// byteOffset is used as a raw byte position, so it need not fall on an element
			// boundary.
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, result.ByteLength);
			return result;
		}

		/// <summary>
		/// Returns a new DoubleArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new DoubleArray.</param>
		/// <returns>A copy of the specified region of the source DoubleArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public DoubleArray Subarray(int begin)
		{
			// The second argument is an end index, not a count. Passing Length takes everything
			// from begin to the end.
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new DoubleArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new DoubleArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new DoubleArray.</param>
		/// <returns>A copy of the specified region of the source DoubleArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public DoubleArray Subarray(int begin, int end)
		{
			DoubleArray toReturn = new DoubleArray();
			// end is exclusive. Example: begin 2 and end 5 gives 3 elements, copied from byte 16
			// for 24 bytes.
			int length = end - begin;
			toReturn.arr = new double[length];
			Buffer.BlockCopy(this.arr, begin * this.BytesPerElement, toReturn.arr, 0, length * this.BytesPerElement);
			return toReturn;
		}

		public override void Set(double[] array, int destOffset)
		{
			// Every element of the source is copied, so destOffset + array.Length must fit within
			// this array.
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// This is a raw byte copy, so a source of another element type is reinterpreted bit
			// for bit. The length is clamped to the room left after destOffset.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(DoubleArray array)
		{
			this.Set(array, 0);
		}

		public void Set(DoubleArray array, int destOffset)
		{
			// This goes through the element-wise T[] overload, not the clamped byte copy, so a
			// source that is too long throws.
			this.Set(array.arr, destOffset);
		}

		private double[] arr;

		public override int BytesPerElement
		{
			get { return sizeof(double); }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override double this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}
	}

	/// <summary>
	/// Typed wrapper over a float[] array. Each element takes 4 bytes.
	/// </summary>
	public class FloatArray : TypedArray<float>
	{
		/// <summary>
		/// arr stays null until Resize or Set supplies storage.
		/// </summary>
		public FloatArray()
		{ }

		public FloatArray(float[] array)
		{
			// The array is kept by reference, not copied.
			this.arr = array;
		}



		public FloatArray(int length)
		{
			this.arr = new float[length];
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			float[] newArray = new float[length];
			if (retainContents && this.arr != null)
			{
				// Example: growing from 3 to 8 copies 12 bytes and leaves elements 3 to 7 at zero.
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);
			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new FloatArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new FloatArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new FloatArray.</param>
		/// <returns>A copy of the specified region of the source FloatArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// Example: 10 bytes gives 2 floats, and the 2 leftover bytes are ignored.
			FloatArray result = new FloatArray(Calc.Floor(byteSize / this.BytesPerElement));
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, result.ByteLength);
			return result;
		}

		/// <summary>
		/// Returns a new FloatArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new FloatArray.</param>
		/// <returns>A copy of the specified region of the source FloatArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public FloatArray Subarray(int begin)
		{
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new FloatArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new FloatArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new FloatArray.</param>
		/// <returns>A copy of the specified region of the source FloatArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public FloatArray Subarray(int begin, int end)
		{
			FloatArray toReturn = new FloatArray();
			int length = end - begin;
			// end is exclusive, so a begin greater than end makes length negative and the
			// allocation throws.
			toReturn.arr = new float[length];
			Buffer.BlockCopy(this.arr, begin * this.BytesPerElement, toReturn.arr, 0, length * this.BytesPerElement);
			return toReturn;
		}

		public override void Set(float[] array, int destOffset)
		{
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// The byte copy is clamped to the space left in this array. Example: with 5 floats and
			// destOffset 3, at most 8 bytes are written.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(FloatArray array)
		{
			this.Set(array, 0);
		}

		public void Set(FloatArray array, int destOffset)
		{
			this.Set(array.arr, destOffset);
		}

		private float[] arr;

		public override int BytesPerElement
		{
			get { return sizeof(float); }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override float this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}
	}

	/// <summary>
	/// Typed wrapper over an int[] array. Each element takes 4 bytes.
	/// </summary>
	public class IntArray : TypedArray<int>
	{
		public IntArray() { }

		public IntArray(int[] array)
		{
			// The array is kept by reference, so later writes are shared with the caller.
			this.arr = array;
		}

		public IntArray(int length)
		{
			this.arr = new int[length];
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			int[] newArray = new int[length];
			if (retainContents && this.arr != null)
			{
				// Only elements from the front are kept, and any new tail is zeroed.
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);
			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new IntArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new IntArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new IntArray.</param>
		/// <returns>A copy of the specified region of the source IntArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// Integer division drops any partial element. Example: 7 bytes gives a single int.
			IntArray result = new IntArray(Calc.Floor(byteSize / this.BytesPerElement));
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, result.ByteLength);
			return result;
		}

		/// <summary>
		/// Returns a new IntArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new IntArray.</param>
		/// <returns>A copy of the specified region of the source IntArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public IntArray Subarray(int begin)
		{
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new IntArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new IntArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new IntArray.</param>
		/// <returns>A copy of the specified region of the source IntArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public IntArray Subarray(int begin, int end)
		{
			IntArray toReturn = new IntArray();
			int length = end - begin;
			toReturn.arr = new int[length];
			// Offsets here are element indexes scaled to bytes. Example: begin 1 and end 3 copies
			// 8 bytes starting at byte 4.
			Buffer.BlockCopy(this.arr, begin * this.BytesPerElement, toReturn.arr, 0, length * this.BytesPerElement);
			return toReturn;
		}

		public override void Set(int[] array, int destOffset)
		{
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// This is a raw byte copy, so a FloatArray source puts float bit patterns into the
			// ints unconverted.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(IntArray array)
		{
			this.Set(array, 0);
		}

		public void Set(IntArray array, int destOffset)
		{
			this.Set(array.arr, destOffset);
		}

		private int[] arr;

		public override int BytesPerElement
		{
			get { return sizeof(int); }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override int this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}
	}

	/// <summary>
	/// Typed wrapper over a short[] array. Each element takes 2 bytes.
	/// </summary>
	public class ShortArray : TypedArray<short>
	{
		public ShortArray() { }

		public ShortArray(short[] array)
		{
			// The array is kept by reference, not copied.
			this.arr = array;
		}

		public ShortArray(int length)
		{
			this.arr = new short[length];
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			short[] newArray = new short[length];
			if (retainContents && this.arr != null)
			{
				// Example: shrinking from 6 to 2 copies 4 bytes.
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);
			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new ShortArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new ShortArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new ShortArray.</param>
		/// <returns>A copy of the specified region of the source ShortArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// Example: 5 bytes gives 2 shorts, and the final odd byte is dropped.
			ShortArray result = new ShortArray(Calc.Floor(byteSize / this.BytesPerElement));
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, result.ByteLength);
			return result;
		}

		/// <summary>
		/// Returns a new ShortArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new ShortArray.</param>
		/// <returns>A copy of the specified region of the source ShortArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public ShortArray Subarray(int begin)
		{
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new ShortArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new ShortArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new ShortArray.</param>
		/// <returns>A copy of the specified region of the source ShortArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public ShortArray Subarray(int begin, int end)
		{
			ShortArray toReturn = new ShortArray();
			int length = end - begin;
			toReturn.arr = new short[length];
			Buffer.BlockCopy(this.arr, begin * this.BytesPerElement, toReturn.arr, 0, length * this.BytesPerElement);
			return toReturn;
		}

		public override void Set(short[] array, int destOffset)
		{
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// The copy is clamped to the bytes remaining after destOffset in this array.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(ShortArray array)
		{
			this.Set(array, 0);
		}

		public void Set(ShortArray array, int destOffset)
		{
			this.Set(array.arr, destOffset);
		}

		private short[] arr;

		public override int BytesPerElement
		{
			get { return sizeof(short); }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override short this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}
	}

	/// <summary>
	/// Typed wrapper over a uint[] array. Each element takes 4 bytes.
	/// </summary>
	public class UIntArray : TypedArray<uint>
	{
		public UIntArray() { }

		public UIntArray(uint[] array)
		{
			// The array is kept by reference, not copied.
			this.arr = array;
		}

		public UIntArray(int length)
		{
			this.arr = new uint[length];
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			uint[] newArray = new uint[length];
			if (retainContents && this.arr != null)
			{
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);
			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new UIntArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new UIntArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new UIntArray.</param>
		/// <returns>A copy of the specified region of the source UIntArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// Example: 12 bytes gives 3 uints.
			UIntArray result = new UIntArray(Calc.Floor(byteSize / this.BytesPerElement));
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, result.ByteLength);
			return result;
		}

		/// <summary>
		/// Returns a new UIntArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new UIntArray.</param>
		/// <returns>A copy of the specified region of the source UIntArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public UIntArray Subarray(int begin)
		{
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new UIntArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new UIntArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new UIntArray.</param>
		/// <returns>A copy of the specified region of the source UIntArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public UIntArray Subarray(int begin, int end)
		{
			UIntArray toReturn = new UIntArray();
			int length = end - begin;
			toReturn.arr = new uint[length];
			Buffer.BlockCopy(this.arr, begin * this.BytesPerElement, toReturn.arr, 0, length * this.BytesPerElement);
			return toReturn;
		}

		public override void Set(uint[] array, int destOffset)
		{
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// The copy is bitwise, so an IntArray source keeps its bit patterns, and a negative
			// value turns into a large uint.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(UIntArray array)
		{
			this.Set(array, 0);
		}

		public void Set(UIntArray array, int destOffset)
		{
			this.Set(array.arr, destOffset);
		}

		private uint[] arr;

		public override int BytesPerElement
		{
			get { return sizeof(uint); }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override uint this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}
	}

	/// <summary>
	/// Typed wrapper over a ushort[] array. Each element takes 2 bytes.
	/// </summary>
	public class UShortArray : TypedArray<ushort>
	{
		public UShortArray() { }

		public UShortArray(ushort[] array)
		{
			// The array is kept by reference, not copied.
			this.arr = array;
		}

		public UShortArray(int length)
		{
			this.arr = new ushort[length];
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			ushort[] newArray = new ushort[length];
			if (retainContents && this.arr != null)
			{
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);
			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new UShortArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new UShortArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new UShortArray.</param>
		/// <returns>A copy of the specified region of the source UShortArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// Example: 9 bytes gives 4 ushorts.
			UShortArray result = new UShortArray(Calc.Floor(byteSize / this.BytesPerElement));
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, result.ByteLength);
			return result;
		}

		/// <summary>
		/// Returns a new UShortArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new UShortArray.</param>
		/// <returns>A copy of the specified region of the source UShortArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public UShortArray Subarray(int begin)
		{
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new UShortArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new UShortArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new UShortArray.</param>
		/// <returns>A copy of the specified region of the source UShortArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public UShortArray Subarray(int begin, int end)
		{
			UShortArray toReturn = new UShortArray();
			int length = end - begin;
			toReturn.arr = new ushort[length];
			Buffer.BlockCopy(this.arr, begin * this.BytesPerElement, toReturn.arr, 0, length * this.BytesPerElement);
			return toReturn;
		}

		public override void Set(ushort[] array, int destOffset)
		{
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// The copy is clamped to the space left after destOffset, and elements are not
			// converted between types.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(UShortArray array)
		{
			this.Set(array, 0);
		}

		public void Set(UShortArray array, int destOffset)
		{
			this.Set(array.arr, destOffset);
		}

		private ushort[] arr;

		public override int BytesPerElement
		{
			get { return sizeof(ushort); }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override ushort this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}
	}

	/// <summary>
	/// Wrapper over a byte[] array. Byte offsets and element offsets are the same here, so no
	/// scaling or flooring takes place.
	/// </summary>
	public class ByteArray : TypedArray<byte>
	{
		public ByteArray() { }

		public ByteArray(byte[] array)
		{
			// The array is kept by reference, not copied.
			this.arr = array;
		}

		public ByteArray(int length)
		{
			this.arr = new byte[length];
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			byte[] newArray = new byte[length];
			if (retainContents && this.arr != null)
			{
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);
			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new ByteArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new ByteArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new ByteArray.</param>
		/// <returns>A copy of the specified region of the source ByteArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// With single-byte elements, byteSize is used directly as the element count.
			ByteArray result = new ByteArray(byteSize);
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, byteSize);
			return result;
		}

		/// <summary>
		/// Returns a new ByteArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new ByteArray.</param>
		/// <returns>A copy of the specified region of the source ByteArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public ByteArray Subarray(int begin)
		{
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new ByteArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new ByteArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new ByteArray.</param>
		/// <returns>A copy of the specified region of the source ByteArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public ByteArray Subarray(int begin, int end)
		{
			ByteArray toReturn = new ByteArray();
			int length = end - begin;
			toReturn.arr = new byte[length];
			// begin and length are used unscaled, because each element is one byte.
			Buffer.BlockCopy(this.arr, begin, toReturn.arr, 0, length);
			return toReturn;
		}

		public override void Set(byte[] array, int destOffset)
		{
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// Any source type can be copied in as raw bytes. Example: a FloatArray holding 2
			// elements contributes 8 bytes.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(ByteArray array)
		{
			this.Set(array, 0);
		}

		public void Set(ByteArray array, int destOffset)
		{
			this.Set(array.arr, destOffset);
		}

		private byte[] arr;

		public override int BytesPerElement
		{
			get { return 1; }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override byte this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}

		public static explicit operator BinaryData(ByteArray source)
		{
			// Passes arr to the BinaryData constructor as it is. Whether that constructor copies
			// it is up to BinaryData.
			return new BinaryData(source.arr);
		}

		public static explicit operator ByteArray(BinaryData source)
		{
			// Wraps the Data exposed through IBinaryDataDotNet without copying it here.
			return new ByteArray(((IBinaryDataDotNet)source).Data);
		}
	}

	/// <summary>
	/// Wrapper over an sbyte[] array, with byte and element offsets the same.
	/// </summary>
	public class SByteArray : TypedArray<sbyte>
	{
		public SByteArray() { }

		public SByteArray(sbyte[] array)
		{
			// The array is kept by reference, not copied.
			this.arr = array;
		}

		public SByteArray(int length)
		{
			this.arr = new sbyte[length];
		}

		public override object GetValue(int index)
		{
			return this[index];
		}

		public override void Resize(int length, bool retainContents = false)
		{
			sbyte[] newArray = new sbyte[length];
			if (retainContents && this.arr != null)
			{
				Buffer.BlockCopy(this.arr, 0, newArray, 0, Calc.Min(length, this.arr.Length) * this.BytesPerElement);
			}
			this.arr = newArray;
		}

		public override TypedArray SubarrayBlock(int byteOffset)
		{
			return this.SubarrayBlock(byteOffset, this.ByteLength - byteOffset);
		}

		/// <summary>
		/// Returns a new SByteArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and that contains 'size' many bytes.
		/// </summary>
		/// <param name="byteOffset">The bytes of the beginning offset to take over the new SByteArray.</param>
		/// <param name="byteSize">The number of bytes to include in the new SByteArray.</param>
		/// <returns>A copy of the specified region of the source SByteArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public override TypedArray SubarrayBlock(int byteOffset, int byteSize)
		{
			// an optimization: if no changes are desired, return this.
			if (byteOffset == 0 && byteSize == this.ByteLength) return this;
			// With single-byte elements, byteSize is used directly as the element count.
			SByteArray result = new SByteArray(byteSize);
			Buffer.BlockCopy(this.arr, byteOffset, result.arr, 0, byteSize);
			return result;
		}

		/// <summary>
		/// Returns a new SByteArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new SByteArray.</param>
		/// <returns>A copy of the specified region of the source SByteArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public SByteArray Subarray(int begin)
		{
			return this.Subarray(begin, this.Length);
		}

		/// <summary>
		/// Returns a new SByteArray that is a shallow copy of the subsection of the buffer beginning
		/// from the given offset and ending at the specified end.
		/// </summary>
		/// <param name="begin">The elements of the beginning offset to take over the new SByteArray.</param>
		/// <param name="end">The elements of the ending offset to take over the new SByteArray.</param>
		/// <returns>A copy of the specified region of the source SByteArray.</returns>
		/// <remarks>
		/// Unlike typical JavaScript, which would share its underlying memory with the parent, Brivizo
		/// copies the array.
		/// </remarks>
		public SByteArray Subarray(int begin, int end)
		{
			SByteArray toReturn = new SByteArray();
			int length = end - begin;
			toReturn.arr = new sbyte[length];
			// Offsets are used unscaled, because each element is one byte.
			Buffer.BlockCopy(this.arr, begin, toReturn.arr, 0, length);
			return toReturn;
		}

		public override void Set(sbyte[] array, int destOffset)
		{
			for (int i = 0; i < array.Length; i++)
			{
				this.arr[destOffset + i] = array[i];
			}
		}

		public override void Set(TypedArray array, int destOffset)
		{
			// Raw byte copy, so a ByteArray source with values above 127 comes out as negative
			// sbytes.
			Buffer.BlockCopy(array.UnderlyingObject, 0, this.arr, destOffset * this.BytesPerElement, Calc.Min(array.ByteLength, (this.arr.Length - destOffset) * this.BytesPerElement));
		}

		public void Set(SByteArray array)
		{
			this.Set(array, 0);
		}

		public void Set(SByteArray array, int destOffset)
		{
			this.Set(array.arr, destOffset);
		}

		private sbyte[] arr;

		public override int BytesPerElement
		{
			get { return 1; }
		}

		public override int Length
		{
			get { return this.arr.Length; }
		}

		public override Array UnderlyingObject
		{
			get { return this.arr; }
		}

		public override sbyte this[int index]
		{
			get { return this.arr[index]; }
			set { this.arr[index] = value; }
		}
	}

	/// <summary>
	/// Wrapper over an array that can be used without knowing the element type.
	/// </summary>
	/// <remarks><see cref="TypedArray&lt;T&gt;"/></remarks>
	public abstract class TypedArray : IEnumerable<JsonValue>
	{
		/// <summary>
		/// Returns the value at an index.
		/// </summary>
		/// <param name="index">The index to return the value at.</param>
		/// <returns>A value that may be cast to the TypedArray's type.</returns>
		public abstract object GetValue(int index);

		/// <summary>
		/// Sets a range of elements to another array, with elements copied sequentially starting
		/// from a specified element index.
		/// </summary>
		/// <param name="array">The array to copy data from.</param>
		/// <param name="destOffset">The index of the element within this TypedArray to start copying elements to.</param>
		public abstract void Set(TypedArray array, int destOffset);

		/// <summary>
		/// Sets the entire contents of this TypedArray to another array of the same type.
		/// </summary>
		public void Set(TypedArray array)
		{
			// The copy starts at element 0. What happens when the source is longer than this array
			// depends on the subclass; the byte-copy overloads shown clamp the length.
			this.Set(array, 0);
		}

		/// <summary>
		/// Resizes the array, optionally keeping existing contents intact.
		/// </summary>
		/// <param name="length">The new length of the array.</param>
		/// <param name="retainContents">If specified, any existing contents will be copied to the new location.</param>
		public abstract void Resize(int length, bool retainContents = false);

		/// <summary>
		/// Takes everything from byteOffset to the end of the data.
		/// </summary>
		public abstract TypedArray SubarrayBlock(int byteOffset);
		/// <summary>
		/// Implementations shown return this when the whole range is asked for, and a new copy
		/// otherwise.
		/// </summary>
		public abstract TypedArray SubarrayBlock(int byteOffset, int byteSize);

		/// <summary>
		/// The size of each element in bytes.
		/// </summary>
		public abstract int BytesPerElement { get; }

		/// <summary>
		/// The length of the array in elements.
		/// </summary>
		public abstract int Length { get; }

		/// <summary>
		/// The length of the array as an amount of memory.
		/// </summary>
		public int ByteLength
		{
			// Example: a FloatArray with 6 elements has a ByteLength of 24.
			get { return this.Length * this.BytesPerElement; }
		}

		/// <summary>
		/// Creates a new TypedArray of the specified element type.
		/// </summary>
		public static TypedArray<T> CreateTypedArray<T>()
			where T : struct
		{
			// Only these eight element types are supported. The array is created without storage,
			// so Resize or Set must be called before use.
			if (typeof(T) == typeof(float))
			{
				return new FloatArray() as TypedArray<T>;
			}
			else if (typeof(T) == typeof(UInt16))
			{
				return new UShortArray() as TypedArray<T>;
			}
			else if (typeof(T) == typeof(byte))
			{
				return new ByteArray() as TypedArray<T>;
			}
			else if (typeof(T) == typeof(double))
			{
				return new DoubleArray() as TypedArray<T>;
			}
			else if (typeof(T) == typeof(int))
			{
				return new IntArray() as TypedArray<T>;
			}
			else if (typeof(T) == typeof(UInt32))
			{
				return new UIntArray() as TypedArray<T>;
			}
			else if (typeof(T) == typeof(short))
			{
				return new ShortArray() as TypedArray<T>;
			}
			else if (typeof(T) == typeof(sbyte))
			{
				return new SByteArray() as TypedArray<T>;
			}
			else
			{
				// Other struct types, such as long or ulong, have no wrapper and are rejected
				// here.
				throw new ArgumentException("Cannot create TypedArray of type " + typeof(T).Name);
			}
		}

		/// <summary>
		/// The underlying array.
		/// </summary>
		public abstract Array UnderlyingObject { get; }

		IEnumerator<JsonValue> IEnumerable<JsonValue>.GetEnumerator()
		{
			for (int i = 0; i < this.Length; i++)
			{
				// Each element is boxed through GetValue and then wrapped, which means one
				// allocation per element.
				yield return new JsonValue(this.GetValue(i));
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return (this as IEnumerable<JsonValue>).GetEnumerator();
		}
	}

	/// <summary>
	/// Wrapper over an array of a specific element type.
	/// </summary>
	/// <typeparam name="T">The type of item in the array.</typeparam>
	public abstract class TypedArray<T> : TypedArray
		where T : struct
	{
		/// <summary>
		/// Sets a range of elements to another array, with elements copied sequentially starting
		/// from a specified element index.
		/// </summary>
		/// <param name="array">The array to copy data from.</param>
		/// <param name="destOffset">The index of the element within this TypedArray to start copying elements to.</param>
		public abstract void Set(T[] array, int destOffset);


		/// <summary>
		/// Sets the array to an array of data. This will copy the data to the TypedArray, sequentially,
		/// starting from the first element.
		/// </summary>
		public void Set(T[] array)
		{
			this.Set(array, 0);
		}

		/// <summary>
		/// The type of item in the array.
		/// </summary>
		public Type Type
		{
			get { return typeof(T); }
		}

		/// <summary>
		/// Gets the value of a specific element.
		/// </summary>
		/// <param name="index">The index of the element to get. Can be between 0 to (TypedArray.Length - 1).</param>
		/// <returns>The specified element of the array.</returns>
		public abstract T this[int index] { get; set; }
	}
}
