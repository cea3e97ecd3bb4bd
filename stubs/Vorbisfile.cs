// Stand-in binding of libvorbisfile, written for this project from its callers in 005_Brivizo (FNAAudio.cs,
// FNAEXT/DummyStreamedSound.cs) and the C headers of Debian's libvorbis-dev (vorbis/vorbisfile.h, vorbis/codec.h).
// It calls the native library of the Debian package libvorbisfile3.
using System;
using System.Runtime.InteropServices;
using Brivizo.Stubs;

/// <summary>
/// libvorbisfile: decodes Ogg Vorbis from a file or from callbacks. The OggVorbis_File handle is
/// memory this class allocates on open and frees in ov_clear; call ov_clear on every handle an
/// open returned, also when the open failed.
/// </summary>
public static class Vorbisfile
{
	const string nativeLibName = "libvorbisfile.so.3";

	/// <summary>
	/// sizeof(OggVorbis_File) is 944 bytes on 64-bit Linux and less on 32-bit; the handle is
	/// allocated with room to spare.
	/// </summary>
	const int oggVorbisFileSize = 1024;

	public enum SeekWhence
	{
		SEEK_SET = 0,
		SEEK_CUR = 1,
		SEEK_END = 2
	}

	/// <summary>
	/// Reads up to size * nmemb bytes into ptr; returns the bytes read, 0 at the end.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr read_func(IntPtr ptr, IntPtr size, IntPtr nmemb, IntPtr datasource);

	/// <summary>
	/// Returns 0 on success, -1 when the source cannot seek.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int seek_func(IntPtr datasource, long offset, SeekWhence whence);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int close_func(IntPtr datasource);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr tell_func(IntPtr datasource);

	/// <summary>
	/// The native side keeps function pointers to these delegates for the life of the handle, so
	/// the caller keeps the delegates alive until ov_clear.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ov_callbacks
	{
		public read_func read_func;
		public seek_func seek_func;
		public close_func close_func;
		public tell_func tell_func;
	}

	/// <summary>
	/// rate is a C long.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct vorbis_info
	{
		public int version;
		public int channels;
		public IntPtr rate;
		public IntPtr bitrate_upper;
		public IntPtr bitrate_nominal;
		public IntPtr bitrate_lower;
		public IntPtr bitrate_window;
		public IntPtr codec_setup;
	}

	[DllImport(nativeLibName, EntryPoint = "ov_fopen", CallingConvention = CallingConvention.Cdecl)]
	static extern int FopenNative(byte[] path, IntPtr vf);

	[DllImport(nativeLibName, EntryPoint = "ov_open_callbacks", CallingConvention = CallingConvention.Cdecl)]
	static extern int OpenCallbacksNative(IntPtr datasource, IntPtr vf, IntPtr initial, IntPtr ibytes, ov_callbacks callbacks);

	[DllImport(nativeLibName, EntryPoint = "ov_clear", CallingConvention = CallingConvention.Cdecl)]
	static extern int ClearNative(IntPtr vf);

	[DllImport(nativeLibName, EntryPoint = "ov_info", CallingConvention = CallingConvention.Cdecl)]
	static extern IntPtr InfoNative(IntPtr vf, int link);

	/// <summary>
	/// A zeroed handle: libvorbisfile reads a zeroed OggVorbis_File as "not open", so calls on a
	/// failed open report errors instead of reading garbage, and ov_clear is safe on it.
	/// </summary>
	static IntPtr AllocHandle()
	{
		IntPtr vf = Marshal.AllocHGlobal(oggVorbisFileSize);
		Marshal.Copy(new byte[oggVorbisFileSize], 0, vf, oggVorbisFileSize);
		return vf;
	}

	/// <summary>
	/// Opens a file; returns 0 on success or a negative OV_ error.
	/// </summary>
	public static int ov_fopen(string path, out IntPtr vf)
	{
		vf = AllocHandle();
		return FopenNative(NativeUtf8.Encode(path), vf);
	}

	/// <summary>
	/// Opens a stream read through the callbacks; datasource is handed to each of them. initial
	/// and ibytes give bytes already read from the stream (IntPtr.Zero for none). Returns 0 on
	/// success or a negative OV_ error; on failure the datasource is not closed.
	/// </summary>
	public static int ov_open_callbacks(IntPtr datasource, out IntPtr vf, IntPtr initial, IntPtr ibytes, ov_callbacks callbacks)
	{
		vf = AllocHandle();
		return OpenCallbacksNative(datasource, vf, initial, ibytes, callbacks);
	}

	/// <summary>
	/// Closes the stream (through close_func for callback streams), frees the handle and sets it
	/// to IntPtr.Zero.
	/// </summary>
	public static int ov_clear(ref IntPtr vf)
	{
		int result = ClearNative(vf);
		Marshal.FreeHGlobal(vf);
		vf = IntPtr.Zero;
		return result;
	}

	/// <summary>
	/// Channels and sample rate of a logical bitstream (link), -1 for the current one.
	/// </summary>
	public static vorbis_info ov_info(IntPtr vf, int link)
	{
		IntPtr info = InfoNative(vf, link);
		if (info == IntPtr.Zero)
			throw new InvalidOperationException("ov_info: the Vorbis stream is not open or has no link " + link + ".");
		return (vorbis_info)Marshal.PtrToStructure(info, typeof(vorbis_info));
	}

	/// <summary>
	/// Seconds of a logical bitstream, -1 for all of them; negative (OV_EINVAL) when the stream is
	/// not open or not seekable.
	/// </summary>
	[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
	public static extern double ov_time_total(IntPtr vf, int i);

	/// <summary>
	/// Samples per channel of a logical bitstream, -1 for all of them; negative when unknown.
	/// </summary>
	[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
	public static extern long ov_pcm_total(IntPtr vf, int i);

	/// <summary>
	/// Seeks to a time in seconds; 0 on success.
	/// </summary>
	[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
	public static extern int ov_time_seek(IntPtr vf, double pos);

	/// <summary>
	/// Seeks to a sample (per channel); 0 on success.
	/// </summary>
	[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
	public static extern int ov_pcm_seek(IntPtr vf, long pos);

	/// <summary>
	/// Decodes interleaved PCM into buffer: word 2 gives 16-bit samples, sgned 1 signed ones,
	/// bigendianp 0 little-endian. Returns the bytes written (a C long), 0 at the end of the
	/// stream, negative on error; bitstream receives the current logical bitstream.
	/// </summary>
	[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr ov_read(IntPtr vf, IntPtr buffer, int length, int bigendianp, int word, int sgned, out int bitstream);
}
