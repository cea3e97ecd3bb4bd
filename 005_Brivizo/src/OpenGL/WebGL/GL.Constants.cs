/*
 * Integer values for the enum and bitfield parameters of the GL functions, grouped by the calls
 * that take them. The same number can appear under several names: ZERO, NONE, POINTS and NO_ERROR
 * are all 0. A value therefore means something only in the parameter it is passed to.
 */
namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// GL enum values under their WebGL names.
	/// </summary>
	public static partial class GL
	{
		// Errors
		public const int NO_ERROR = 0;
		/// <summary>
		/// Codes returned by glGetError. GL keeps errors until they are queried, so reading until
		/// NO_ERROR clears them all.
		/// </summary>
		public const int INVALID_ENUM = 0x0500;
		public const int INVALID_VALUE = 0x0501;
		public const int INVALID_OPERATION = 0x0502;
		public const int OUT_OF_MEMORY = 0x0505;
		public const int INVALID_FRAMEBUFFER_OPERATION = 0x0506;

		// Strings
		public const int VENDOR = 0x1F00;
		/// <summary>
		/// Names for glGetString; the driver returns a pointer to a null-terminated string.
		/// </summary>
		public const int RENDERER = 0x1F01;
		public const int VERSION = 0x1F02;
		public const int SHADING_LANGUAGE_VERSION = 0x8B8C;

		// Clear masks
		public const int DEPTH_BUFFER_BIT = 0x00000100;
		/// <summary>
		/// Bits OR'ed together for a single glClear, so DEPTH_BUFFER_BIT | COLOR_BUFFER_BIT is
		/// 0x4100.
		/// </summary>
		public const int STENCIL_BUFFER_BIT = 0x00000400;
		public const int COLOR_BUFFER_BIT = 0x00004000;

		// Primitives
		public const int POINTS = 0x0000;
		/// <summary>
		/// The mode argument of glDrawArrays and glDrawElements.
		/// </summary>
		public const int LINES = 0x0001;
		public const int LINE_LOOP = 0x0002;
		public const int LINE_STRIP = 0x0003;
		public const int TRIANGLES = 0x0004;
		public const int TRIANGLE_STRIP = 0x0005;
		public const int TRIANGLE_FAN = 0x0006;

		// Data types
		public const int BYTE = 0x1400;
		/// <summary>
		/// Component types for vertex attributes, pixel data and indices; glDrawElements takes
		/// UNSIGNED_BYTE, UNSIGNED_SHORT or UNSIGNED_INT from these.
		/// </summary>
		public const int UNSIGNED_BYTE = 0x1401;
		public const int SHORT = 0x1402;
		public const int UNSIGNED_SHORT = 0x1403;
		public const int INT = 0x1404;
		public const int UNSIGNED_INT = 0x1405;
		public const int FLOAT = 0x1406;
		public const int HALF_FLOAT = 0x140B;
		public const int UNSIGNED_INT_24_8 = 0x84FA;

		// Capabilities
		public const int CULL_FACE = 0x0B44;
		/// <summary>
		/// Arguments to glEnable and glDisable.
		/// </summary>
		public const int DEPTH_TEST = 0x0B71;
		public const int STENCIL_TEST = 0x0B90;
		public const int BLEND = 0x0BE2;
		public const int SCISSOR_TEST = 0x0C11;

		// Blending
		public const int ZERO = 0;
		/// <summary>
		/// Factors for glBlendFunc and glBlendFuncSeparate. The FUNC_, MIN and MAX values below go
		/// to glBlendEquation and glBlendEquationSeparate instead.
		/// </summary>
		public const int ONE = 1;
		public const int SRC_COLOR = 0x0300;
		public const int ONE_MINUS_SRC_COLOR = 0x0301;
		public const int SRC_ALPHA = 0x0302;
		public const int ONE_MINUS_SRC_ALPHA = 0x0303;
		public const int DST_ALPHA = 0x0304;
		public const int ONE_MINUS_DST_ALPHA = 0x0305;
		public const int DST_COLOR = 0x0306;
		public const int ONE_MINUS_DST_COLOR = 0x0307;
		public const int FUNC_ADD = 0x8006;
		public const int MIN = 0x8007;
		public const int MAX = 0x8008;
		public const int FUNC_SUBTRACT = 0x800A;
		public const int FUNC_REVERSE_SUBTRACT = 0x800B;

		// Depth functions
		public const int NEVER = 0x0200;
		/// <summary>
		/// Comparisons for glDepthFunc.
		/// </summary>
		public const int LESS = 0x0201;
		public const int EQUAL = 0x0202;
		public const int LEQUAL = 0x0203;
		public const int GREATER = 0x0204;
		public const int NOTEQUAL = 0x0205;
		public const int GEQUAL = 0x0206;
		public const int ALWAYS = 0x0207;

		// Buffers
		public const int ARRAY_BUFFER = 0x8892;
		/// <summary>
		/// Binding targets for glBindBuffer, then usage hints for glBufferData that tell the driver
		/// how often the contents change.
		/// </summary>
		public const int ELEMENT_ARRAY_BUFFER = 0x8893;
		public const int STREAM_DRAW = 0x88E0;
		public const int STATIC_DRAW = 0x88E4;
		public const int DYNAMIC_DRAW = 0x88E8;

		// Shaders and programs
		public const int FRAGMENT_SHADER = 0x8B30;
		/// <summary>
		/// Types for glCreateShader, then parameter names for glGetShaderiv and glGetProgramiv. A
		/// status query writes 1 on success and 0 on failure.
		/// </summary>
		public const int VERTEX_SHADER = 0x8B31;
		public const int DELETE_STATUS = 0x8B80;
		public const int COMPILE_STATUS = 0x8B81;
		public const int LINK_STATUS = 0x8B82;
		public const int INFO_LOG_LENGTH = 0x8B84;
		public const int ACTIVE_UNIFORMS = 0x8B86;
		public const int ACTIVE_ATTRIBUTES = 0x8B89;

		// Textures
		public const int TEXTURE_2D = 0x0DE1;
		/// <summary>
		/// Parameter names and values for glTexParameteri. The MIPMAP filters apply to the
		/// minifying filter only and need mip levels, such as those made by glGenerateMipmap.
		/// </summary>
		public const int TEXTURE_MAG_FILTER = 0x2800;
		public const int TEXTURE_MIN_FILTER = 0x2801;
		public const int TEXTURE_WRAP_S = 0x2802;
		public const int TEXTURE_WRAP_T = 0x2803;
		public const int NEAREST = 0x2600;
		public const int LINEAR = 0x2601;
		public const int NEAREST_MIPMAP_NEAREST = 0x2700;
		public const int LINEAR_MIPMAP_NEAREST = 0x2701;
		public const int NEAREST_MIPMAP_LINEAR = 0x2702;
		public const int LINEAR_MIPMAP_LINEAR = 0x2703;
		public const int REPEAT = 0x2901;
		public const int CLAMP_TO_EDGE = 0x812F;
		public const int MIRRORED_REPEAT = 0x8370;
		public const int TEXTURE0 = 0x84C0;
		/// <summary>
		/// Texture units are consecutive, so unit n is TEXTURE0 + n; for example, TEXTURE3 is
		/// TEXTURE0 + 3.
		/// </summary>
		public const int TEXTURE1 = 0x84C1;
		public const int TEXTURE2 = 0x84C2;
		public const int TEXTURE3 = 0x84C3;
		public const int TEXTURE4 = 0x84C4;
		public const int TEXTURE5 = 0x84C5;
		public const int TEXTURE6 = 0x84C6;
		public const int TEXTURE7 = 0x84C7;
		public const int MAX_TEXTURE_SIZE = 0x0D33;
		public const int VIEWPORT = 0x0BA2;

		// Pixel formats
		public const int DEPTH_COMPONENT = 0x1902;
		/// <summary>
		/// Formats for glTexImage2D, glTexSubImage2D and glReadPixels; the sized ones, such as
		/// RGBA8 and RGBA16F, name internal storage.
		/// </summary>
		public const int RED = 0x1903;
		public const int ALPHA = 0x1906;
		public const int RGB = 0x1907;
		public const int RGBA = 0x1908;
		public const int LUMINANCE = 0x1909;
		public const int LUMINANCE_ALPHA = 0x190A;
		public const int BGRA = 0x80E1;
		public const int DEPTH_STENCIL = 0x84F9;
		public const int RGBA8 = 0x8058;
		public const int RGBA32F = 0x8814;
		public const int RGBA16F = 0x881A;
		/// <summary>
		/// Parameter names for glPixelStorei, which sets the row alignment of pixels that are
		/// uploaded or read back.
		/// </summary>
		public const int UNPACK_ALIGNMENT = 0x0CF5;
		public const int PACK_ALIGNMENT = 0x0D05;

		// Framebuffers and renderbuffers
		public const int FRAMEBUFFER = 0x8D40;
		/// <summary>
		/// Targets, attachment points, the status value and renderbuffer storage formats for the
		/// framebuffer calls. glCheckFramebufferStatus returns FRAMEBUFFER_COMPLETE when the
		/// framebuffer can be drawn to.
		/// </summary>
		public const int RENDERBUFFER = 0x8D41;
		public const int FRAMEBUFFER_COMPLETE = 0x8CD5;
		public const int COLOR_ATTACHMENT0 = 0x8CE0;
		public const int DEPTH_ATTACHMENT = 0x8D00;
		public const int STENCIL_ATTACHMENT = 0x8D20;
		public const int DEPTH_STENCIL_ATTACHMENT = 0x821A;
		public const int DEPTH_COMPONENT16 = 0x81A5;
		public const int DEPTH_COMPONENT24 = 0x81A6;
		public const int DEPTH24_STENCIL8 = 0x88F0;
		public const int STENCIL_INDEX8 = 0x8D48;
		public const int NONE = 0;
	}
}
