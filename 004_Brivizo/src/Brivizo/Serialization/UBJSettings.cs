namespace Brivizo.Serialization
{
	/// <summary>
	/// How <see cref="UBJson"/> reads and writes the binary format.
	/// </summary>
	public class UBJSettings
	{
		/// <summary>
		/// A new instance with the defaults: big endian (the byte order the format prescribes),
		/// 64-bit floats and at most 65536 values in a bodiless optimized array.
		/// </summary>
		public static UBJSettings Default
		{
			get { return new UBJSettings(); }
		}

		public Endian Endian { get; set; } = Endian.Big;

		/// <summary>
		/// The largest count an optimized array of null, true or false may give; such an array has
		/// no body, so a few bytes could otherwise claim any number of values.
		/// </summary>
		public int MaxArrayOptimizedFormatEmptyBodyCount { get; set; } = 65536;

		/// <summary>
		/// Writes non-integer numbers as 32-bit floats instead of 64-bit ones.
		/// </summary>
		public bool Float32Bit { get; set; }
	}
}
