/*
 * Wraps plain numeric arrays of eight element types behind one base type that can be resized,
 * sliced by byte or element position, and filled from other arrays. The untyped base reports sizes
 * in bytes and exposes the raw array, so its Set and SubarrayBlock work on bytes through
 * System.Buffer.BlockCopy. The generic layer adds element access and Set from a plain array of the
 * same element type. CreateTypedArray picks the subclass from T and returns it with no storage, so
 * Resize has to run before Length, the indexer or any copy is used.
 */
using System;

namespace Brivizo.Collections
{
    public abstract class TypedArray
    {
        /// <summary>
        /// Subclasses copy raw bytes from the source's array into this one starting at element
        /// destOffset. The byte count is Calc.Min of the source's ByteLength and the bytes left
        /// after destOffset.
        /// </summary>
        public abstract void Set (TypedArray array, int destOffset);
        public void Set (TypedArray array)
        {
            Set (array, 0);
        }
        
        /// <summary>
        /// Counted in bytes of the element type: a FloatArray of length 3 reports 12.
        /// </summary>
        public int ByteLength
        {
            get { return Length * BytesPerElement; }
        }

        /// <summary>
        /// Replaces the storage with a new zero-filled array of the given length. With
        /// retainContents, leading elements of the old array are copied over; without it, or when
        /// no array existed yet, every element starts at zero.
        /// </summary>
        public abstract void Resize (int length, bool retainContents = false);

        /// <summary>
        /// Both SubarrayBlock overloads take positions and sizes in bytes, not elements.
        /// </summary>
        public abstract TypedArray SubarrayBlock (int byteOffset);
        public abstract TypedArray SubarrayBlock(int byteOffset, int byteSize);

        public abstract int BytesPerElement { get; }
        public abstract int Length { get; }
        /// <summary>
        /// The live array itself. Set(TypedArray, int) reads it, which is how bytes move between
        /// arrays of different element types.
        /// </summary>
        public abstract Array UnderlyingObject { get; }

        /// <summary>
        /// Maps T to its subclass with one typeof test per supported type. The as cast works
        /// because each subclass derives from TypedArray of that same T. The result comes from the
        /// parameterless constructor and has no storage until Resize is called. Any other T, such
        /// as long, throws ArgumentException.
        /// </summary>
        public static TypedArray<T> CreateTypedArray<T>() where T : struct
        {
            if (typeof (T) == typeof (float))
                return new FloatArray() as TypedArray<T>;

            if (typeof (T) == typeof (ushort))
                return new UShortArray() as TypedArray<T>;

            if (typeof (T) == typeof (byte))
                return new ByteArray() as TypedArray<T>;

            if (typeof (T) == typeof (double))
                return new DoubleArray() as TypedArray<T>;

            if (typeof (T) == typeof (int))
                return new IntArray() as TypedArray<T>;

            if (typeof (T) == typeof (uint))
                return new UIntArray() as TypedArray<T>;

            if (typeof (T) == typeof (short))
                return new ShortArray() as TypedArray<T>;

            if (typeof (T) == typeof (sbyte))
                return new SByteArray() as TypedArray<T>;
            
            throw new ArgumentException ("Cannot create TypedArray of type " + typeof(T).Name);
        }
    }

    /// <summary>
    /// Adds element-typed access on top of the byte-level base. Type reports the element type T.
    /// </summary>
    public abstract class TypedArray<T> : TypedArray where T : struct
    {
        public System.Type Type { get { return typeof (T); } }

        public abstract T this [int index] { get; set; }

        /// <summary>
        /// Subclasses copy element by element here, and unlike the byte-level Set, the whole source
        /// has to fit from destOffset.
        /// </summary>
        public abstract void Set (T[] array, int destOffset);
        public void Set (T[] array) { Set (array, 0); }
    }
    
    /// <summary>
    /// Holds uint elements, four bytes each, in arr.
    /// </summary>
    public class UIntArray : TypedArray<uint>
    {
        uint[] arr;

        public UIntArray ()
        {
        }

        /// <summary>
        /// Stores the given array itself, not a copy, so writes through either the caller's array
        /// or this object show in both.
        /// </summary>
        public UIntArray (uint[] array)
        {
            arr = array;
        }

        public UIntArray (int length)
        {
            arr = new uint[length];
        }

        /// <summary>
        /// With retainContents, bytes are copied from the start of the old array: Calc.Min(length,
        /// arr.Length) elements of 4 bytes each. A null arr, as after the parameterless
        /// constructor, skips the copy and leaves all zeros.
        /// </summary>
        public override void Resize (int length, bool retainContents = false)
        {
            uint[] newArray = new uint[length];

            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);
            
            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        /// <summary>
        /// When the range covers the whole array, this returns this rather than a copy, and only
        /// then do writes to the result reach the source. Otherwise the element count is byteSize /
        /// 4 by integer division. For example, byteSize 10 gives 2 elements, so 8 bytes are copied
        /// starting at byte byteOffset. That offset need not fall on an element boundary.
        /// </summary>
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            UIntArray b = new UIntArray (Calc.Floor (byteSize / BytesPerElement));
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, b.ByteLength);
            
            return b;
        }

        public UIntArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }

        /// <summary>
        /// end is exclusive and the result is a new array: Subarray(1, 4) copies elements 1 to 3,
        /// which is 12 bytes from byte 4. If begin is above end, viewLength is negative and the
        /// allocation throws.
        /// </summary>
        public UIntArray Subarray (int begin, int end)
        {
            UIntArray a = new UIntArray ();

            int viewLength = end - begin;
            
            a.arr = new uint[viewLength];
            System.Buffer.BlockCopy (arr, begin * BytesPerElement, a.arr, 0, viewLength * BytesPerElement);

            return a;
        }

        /// <summary>
        /// Copies every element of array in a loop. If the source does not fit from destOffset, the
        /// indexer throws partway, after the earlier elements were already written.
        /// </summary>
        public override void Set (uint[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// Writes into this array at byte destOffset * 4, starting from byte 0 of the source.
        /// Sources of other element types are reinterpreted bit for bit, not converted.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement, 
                Calc.Min (array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        /// <summary>
        /// Overload resolution picks Set(UIntArray, int) over the TypedArray overload, so this goes
        /// through the element loop.
        /// </summary>
        public void Set (UIntArray array)
        {
            Set (array, 0);
        }
        
        public void Set (UIntArray array, int destOffset)
        {
            // Reads the source's private arr, so a same-type source is copied whole instead of
            // being cut to the room left.
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 4; } }

        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[uint]

        public override uint this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }

    /// <summary>
    /// Signed counterpart of UIntArray with the same four-byte layout.
    /// </summary>
    public class IntArray : TypedArray<int>
    {
        int[] arr;

        public IntArray ()
        {
        }
        
        public IntArray (int[] array)
        {
            arr = array;
        }
        
        /// <summary>
        /// Storage starts zero-filled. The parameterless constructor leaves arr null instead, until
        /// Resize runs.
        /// </summary>
        public IntArray (int length)
        {
            arr = new int[length];
        }
        
        public override void Resize (int length, bool retainContents = false)
        {
            int[] newArray = new int[length];
            
            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);
            
            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        /// <summary>
        /// Example: an IntArray of 6 elements (24 bytes) with SubarrayBlock(8) asks for 16 bytes
        /// and gets a copy of elements 2 to 5. SubarrayBlock(0) returns this, because byteSize then
        /// equals ByteLength.
        /// </summary>
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            IntArray b = new IntArray (Calc.Floor (byteSize / BytesPerElement));
            
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, b.ByteLength);
            
            return b;
        }
        
        public IntArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }
        
        /// <summary>
        /// Subarray(2) uses end = Length, so on 6 elements it copies 4 of them, bytes 8 through 23.
        /// </summary>
        public IntArray Subarray (int begin, int end)
        {
            IntArray a = new IntArray ();
            
            int viewLength = end - begin;
            
            a.arr = new int[viewLength];
            System.Buffer.BlockCopy (arr, begin * BytesPerElement, a.arr, 0, viewLength * BytesPerElement);
            
            return a;
        }

        public override void Set (int[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// Filled from a UIntArray, this gets the same bit patterns, so uint 4294967295 reads back
        /// as -1.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement, 
                Calc.Min (array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        public void Set (IntArray array)
        {
            Set (array, 0);
        }
        
        public void Set (IntArray array, int destOffset)
        {
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 4; } }

        /// <summary>
        /// Length, and so ByteLength, reads arr and throws NullReferenceException while arr is
        /// still null.
        /// </summary>
        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[int]

        public override int this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }

    /// <summary>
    /// Two bytes per element, so byte positions are twice element positions.
    /// </summary>
    public class UShortArray : TypedArray<ushort>
    {
        ushort[] arr;

        public UShortArray ()
        {
        }

        public UShortArray (ushort[] array)
        {
            arr = array;
        }

        public UShortArray (int length)
        {
            arr = new ushort[length];
        }

        public override void Resize (int length, bool retainContents = false)
        {
            ushort[] newArray = new ushort[length];

            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);

            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        /// <summary>
        /// byteSize 7 gives 7 / 2 = 3 elements and 6 copied bytes, so the odd byte is dropped.
        /// </summary>
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            UShortArray b = new UShortArray (Calc.Floor (byteSize / BytesPerElement));
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, b.ByteLength);
            
            return b;
        }

        public UShortArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }

        /// <summary>
        /// Subarray(1, 4) copies 3 elements, 6 bytes starting at byte 2.
        /// </summary>
        public UShortArray Subarray (int begin, int end)
        {
            UShortArray a = new UShortArray ();

            int viewLength = end - begin;
            
            a.arr = new ushort[viewLength];
            System.Buffer.BlockCopy (arr, begin * BytesPerElement, a.arr, 0, viewLength * BytesPerElement);

            return a;
        }

        public override void Set (ushort[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// The room left is (arr.Length - destOffset) * 2 bytes: with length 4 and destOffset 3,
        /// that is 2 bytes, one ushort.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement, 
                Calc.Min (array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        public void Set (UShortArray array)
        {
            Set (array, 0);
        }
        
        public void Set (UShortArray array, int destOffset)
        {
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 2; } }

        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[ushort]

        /// <summary>
        /// The indexer makes no checks of its own; an out-of-range index throws from the array.
        /// </summary>
        public override ushort this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }

    /// <summary>
    /// Signed counterpart of UShortArray with the same two-byte layout.
    /// </summary>
    public class ShortArray : TypedArray<short>
    {
        short[] arr;

        public ShortArray ()
        {
        }

        public ShortArray (short[] array)
        {
            arr = array;
        }

        public ShortArray (int length)
        {
            arr = new short[length];
        }

        public override void Resize (int length, bool retainContents = false)
        {
            short[] newArray = new short[length];

            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);

            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            ShortArray b = new ShortArray (Calc.Floor (byteSize / BytesPerElement));
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, b.ByteLength);
            
            return b;
        }

        public ShortArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }

        /// <summary>
        /// begin equal to end gives an empty array and copies nothing.
        /// </summary>
        public ShortArray Subarray (int begin, int end)
        {
            ShortArray a = new ShortArray ();

            int viewLength = end - begin;
            
            a.arr = new short[viewLength];
            System.Buffer.BlockCopy (arr, begin * BytesPerElement, a.arr, 0, viewLength * BytesPerElement);

            return a;
        }

        public override void Set (short[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// From a UShortArray the bits carry over unchanged, so 65535 becomes -1.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement, Calc.Min(array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        public void Set (ShortArray array)
        {
            Set (array, 0);
        }
        
        public void Set (ShortArray array, int destOffset)
        {
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 2; } }

        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[short]

        public override short this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }

    /// <summary>
    /// One byte per element, so byte and element positions are the same number.
    /// </summary>
    public class SByteArray : TypedArray<sbyte>
    {
        sbyte[] arr;
        
        public SByteArray ()
        {
        }
        
        public SByteArray (sbyte[] array)
        {
            arr = array;
        }
        
        public SByteArray (int length)
        {
            arr = new sbyte[length];
        }
        
        public override void Resize (int length, bool retainContents = false)
        {
            sbyte[] newArray = new sbyte[length];
            
            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);
            
            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        /// <summary>
        /// byteSize is used directly as the element count: SubarrayBlock(3, 2) copies elements 3
        /// and 4 into a new array.
        /// </summary>
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            SByteArray b = new SByteArray (byteSize);
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, byteSize);
            
            return b;
        }
        
        public SByteArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }
        
        /// <summary>
        /// begin goes straight to BlockCopy as the byte offset, which matches the element position
        /// only because each element is one byte.
        /// </summary>
        public SByteArray Subarray (int begin, int end)
        {
            SByteArray a = new SByteArray ();
            
            int viewLength = end - begin;
            
            a.arr = new sbyte[viewLength];
            System.Buffer.BlockCopy (arr, begin, a.arr, 0, viewLength);
            
            return a;
        }

        public override void Set (sbyte[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// Filled from a FloatArray, each float's four bytes become four separate sbyte elements.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement,
                Calc.Min (array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        public void Set (SByteArray array)
        {
            Set (array, 0);
        }
        
        public void Set (SByteArray array, int destOffset)
        {
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 1; } }

        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[sbyte]

        public override sbyte this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }

    /// <summary>
    /// Unsigned one-byte elements; byte and element positions coincide as in SByteArray.
    /// </summary>
    public class ByteArray : TypedArray<byte>
    {
        byte[] arr;

        public ByteArray ()
        {
        }

        public ByteArray (byte[] array)
        {
            arr = array;
        }

        public ByteArray (int length)
        {
            arr = new byte[length];
        }

        public override void Resize (int length, bool retainContents = false)
        {
            byte[] newArray = new byte[length];

            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);

            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        /// <summary>
        /// SubarrayBlock(2) on a 10-byte array reaches here with byteSize 8 and copies bytes 2 to 9
        /// into a new 8-element array.
        /// </summary>
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            ByteArray b = new ByteArray (byteSize);
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, byteSize);
            
            return b;
        }

        public ByteArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }

        public ByteArray Subarray (int begin, int end)
        {
            ByteArray a = new ByteArray ();

            int viewLength = end - begin;
            
            a.arr = new byte[viewLength];
            System.Buffer.BlockCopy (arr, begin, a.arr, 0, viewLength);

            return a;
        }

        public override void Set (byte[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// Takes bytes from any other TypedArray. A DoubleArray of 2 elements offers 16 bytes, and
        /// the count copied is Calc.Min of 16 and the room after destOffset.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement, 
                Calc.Min (array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        public void Set (ByteArray array)
        {
            Set (array, 0);
        }
        
        public void Set (ByteArray array, int destOffset)
        {
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 1; } }

        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[byte]

        public override byte this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }

    /// <summary>
    /// Four-byte float elements stored in arr.
    /// </summary>
    public class FloatArray : TypedArray<float>
    {
        float[] arr;

        public FloatArray ()
        {
        }

        public FloatArray (float[] array)
        {
            arr = array;
        }

        public FloatArray (int length)
        {
            arr = new float[length];
        }

        public override void Resize (int length, bool retainContents = false)
        {
            float[] newArray = new float[length];

            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);
            
            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        /// <summary>
        /// byteSize / 4 truncates, so SubarrayBlock(4) on 3 floats (12 bytes) copies elements 1 and
        /// 2.
        /// </summary>
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            FloatArray b = new FloatArray (Calc.Floor (byteSize / BytesPerElement));
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, b.ByteLength);
            
            return b;
        }
        
        public FloatArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }
        
        public FloatArray Subarray (int begin, int end)
        {
            FloatArray a = new FloatArray ();
            
            int viewLength = end - begin;
            
            a.arr = new float[viewLength];
            System.Buffer.BlockCopy (arr, begin * BytesPerElement, a.arr, 0, viewLength * BytesPerElement);
            
            return a;
        }
        
        /// <summary>
        /// Set(new float[] { 1, 2 }, 3) writes elements 3 and 4, so Length must be at least 5.
        /// </summary>
        public override void Set (float[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// Integer sources are not converted: an IntArray holding 1 yields a float with the bit
        /// pattern of integer 1, not 1.0f.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement, 
                Calc.Min (array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        public void Set (FloatArray array)
        {
            Set (array, 0);
        }
        
        public void Set (FloatArray array, int destOffset)
        {
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 4; } }

        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[float]

        public override float this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }

    /// <summary>
    /// Eight bytes per element, the widest of the subclasses.
    /// </summary>
    public class DoubleArray : TypedArray<double>
    {
        double[] arr;

        public DoubleArray ()
        {
        }

        public DoubleArray (int length)
        {
            arr = new double[length];
        }

        public DoubleArray (double[] array)
        {
            arr = array;
        }

        public override void Resize (int length, bool retainContents = false)
        {
            double[] newArray = new double[length];

            if (retainContents && arr != null)
                System.Buffer.BlockCopy (arr, 0, newArray, 0, Calc.Min (length, arr.Length) * BytesPerElement);

            arr = newArray;
        }
        
        public override TypedArray SubarrayBlock (int byteOffset)
        {
            return SubarrayBlock (byteOffset, ByteLength - byteOffset);
        }
        
        /// <summary>
        /// byteSize 20 gives 20 / 8 = 2 elements and 16 copied bytes, so the last 4 requested bytes
        /// are dropped.
        /// </summary>
        public override TypedArray SubarrayBlock (int byteOffset, int byteSize)
        {
            if (byteOffset == 0 && byteSize == ByteLength)
                return this;
            
            DoubleArray b = new DoubleArray (Calc.Floor (byteSize / BytesPerElement));
            System.Buffer.BlockCopy (arr, byteOffset, b.arr, 0, b.ByteLength);
            
            return b;
        }

        public DoubleArray Subarray (int begin)
        {
            return Subarray (begin, Length);
        }

        /// <summary>
        /// Subarray(1, 3) copies 2 elements, 16 bytes starting at byte 8.
        /// </summary>
        public DoubleArray Subarray (int begin, int end)
        {
            DoubleArray a = new DoubleArray ();

            int viewLength = end - begin;

            a.arr = new double[viewLength];
            System.Buffer.BlockCopy (arr, begin * BytesPerElement, a.arr, 0, viewLength * BytesPerElement);

            return a;
        }

        public override void Set (double[] array, int destOffset)
        {
            for(int i = 0; i < array.Length; i++)
                arr[destOffset + i] = array[i];
        }

        /// <summary>
        /// From a FloatArray of 2 elements, up to 8 bytes arrive, so one double is filled with the
        /// two floats' raw bits.
        /// </summary>
        public override void Set (TypedArray array, int destOffset)
        {
            System.Buffer.BlockCopy (array.UnderlyingObject, 0, arr, destOffset * BytesPerElement, 
                Calc.Min (array.ByteLength, (arr.Length - destOffset) * BytesPerElement));
        }

        public void Set (DoubleArray array)
        {
            Set (array, 0);
        }
        
        public void Set (DoubleArray array, int destOffset)
        {
            Set (array.arr, destOffset);
        }

        #region implemented abstract members of TypedArray

        public override int BytesPerElement { get { return 8; } }

        public override int Length { get { return arr.Length; } }

        public override Array UnderlyingObject { get { return arr; } }

        #endregion

        #region implemented abstract members of TypedArray[double]

        /// <summary>
        /// Like the other indexers, it reads arr directly and throws for an index outside the
        /// array.
        /// </summary>
        public override double this[int index] { get { return arr[index]; } set { arr[index] = value; } }

        #endregion
    }
}
