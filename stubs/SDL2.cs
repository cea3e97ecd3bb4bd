// Stand-in binding of SDL2, written for this project from its callers in 005_Brivizo and the C headers of
// Debian's libsdl2-dev (/usr/include/SDL2). It calls the native library of the Debian package libsdl2-2.0-0.
// Only the members the engine calls or its window host needs are here; events and keys are in SDL2.Events.cs.
using System;
using System.Runtime.InteropServices;
using Brivizo.Stubs;

namespace SDL2
{
	public static partial class SDL
	{
		const string nativeLibName = "libSDL2-2.0.so.0";

		#region SDL.h, SDL_error.h, SDL_platform.h, SDL_timer.h

		public const uint SDL_INIT_TIMER = 0x00000001;
		public const uint SDL_INIT_AUDIO = 0x00000010;
		public const uint SDL_INIT_VIDEO = 0x00000020;
		public const uint SDL_INIT_JOYSTICK = 0x00000200;
		public const uint SDL_INIT_HAPTIC = 0x00001000;
		public const uint SDL_INIT_GAMECONTROLLER = 0x00002000;
		public const uint SDL_INIT_EVENTS = 0x00004000;

		public enum SDL_bool
		{
			SDL_FALSE = 0,
			SDL_TRUE = 1
		}

		/// <summary>
		/// Returns 0 on success and a negative error code on failure (see SDL_GetError).
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_Init(uint flags);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_Quit();

		[DllImport(nativeLibName, EntryPoint = "SDL_GetError", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr GetErrorNative();

		/// <summary>
		/// The message of the last error on this thread; an empty string when there is none.
		/// </summary>
		public static string SDL_GetError()
		{
			return NativeUtf8.Decode(GetErrorNative());
		}

		[DllImport(nativeLibName, EntryPoint = "SDL_GetPlatform", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr GetPlatformNative();

		/// <summary>
		/// The name of the platform SDL was built for, for example "Linux" or "Mac OS X".
		/// </summary>
		public static string SDL_GetPlatform()
		{
			return NativeUtf8.Decode(GetPlatformNative());
		}

		/// <summary>
		/// Milliseconds since SDL was initialised.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern uint SDL_GetTicks();

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_Delay(uint ms);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		static extern void SDL_free(IntPtr memory);

		#endregion

		#region SDL_video.h

		public const int SDL_WINDOWPOS_UNDEFINED = 0x1FFF0000;
		public const int SDL_WINDOWPOS_CENTERED = 0x2FFF0000;

		[Flags]
		public enum SDL_WindowFlags : uint
		{
			SDL_WINDOW_FULLSCREEN = 0x00000001,
			SDL_WINDOW_OPENGL = 0x00000002,
			SDL_WINDOW_SHOWN = 0x00000004,
			SDL_WINDOW_HIDDEN = 0x00000008,
			SDL_WINDOW_BORDERLESS = 0x00000010,
			SDL_WINDOW_RESIZABLE = 0x00000020,
			SDL_WINDOW_MINIMIZED = 0x00000040,
			SDL_WINDOW_MAXIMIZED = 0x00000080,
			SDL_WINDOW_MOUSE_GRABBED = 0x00000100,
			SDL_WINDOW_INPUT_FOCUS = 0x00000200,
			SDL_WINDOW_MOUSE_FOCUS = 0x00000400,
			SDL_WINDOW_FULLSCREEN_DESKTOP = SDL_WINDOW_FULLSCREEN | 0x00001000,
			SDL_WINDOW_ALLOW_HIGHDPI = 0x00002000
		}

		/// <summary>
		/// The event member of SDL_WindowEvent.
		/// </summary>
		public enum SDL_WindowEventID : byte
		{
			SDL_WINDOWEVENT_NONE,
			SDL_WINDOWEVENT_SHOWN,
			SDL_WINDOWEVENT_HIDDEN,
			SDL_WINDOWEVENT_EXPOSED,
			SDL_WINDOWEVENT_MOVED,
			SDL_WINDOWEVENT_RESIZED,
			SDL_WINDOWEVENT_SIZE_CHANGED,
			SDL_WINDOWEVENT_MINIMIZED,
			SDL_WINDOWEVENT_MAXIMIZED,
			SDL_WINDOWEVENT_RESTORED,
			SDL_WINDOWEVENT_ENTER,
			SDL_WINDOWEVENT_LEAVE,
			SDL_WINDOWEVENT_FOCUS_GAINED,
			SDL_WINDOWEVENT_FOCUS_LOST,
			SDL_WINDOWEVENT_CLOSE
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_DisplayMode
		{
			public uint format;
			public int w;
			public int h;
			public int refresh_rate;
			public IntPtr driverdata;
		}

		[DllImport(nativeLibName, EntryPoint = "SDL_CreateWindow", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr CreateWindowNative(byte[] title, int x, int y, int w, int h, SDL_WindowFlags flags);

		/// <summary>
		/// Returns the window handle, or IntPtr.Zero on failure (see SDL_GetError).
		/// </summary>
		public static IntPtr SDL_CreateWindow(string title, int x, int y, int w, int h, SDL_WindowFlags flags)
		{
			return CreateWindowNative(NativeUtf8.Encode(title), x, y, w, h, flags);
		}

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_DestroyWindow(IntPtr window);

		[DllImport(nativeLibName, EntryPoint = "SDL_SetWindowTitle", CallingConvention = CallingConvention.Cdecl)]
		static extern void SetWindowTitleNative(IntPtr window, byte[] title);

		public static void SDL_SetWindowTitle(IntPtr window, string title)
		{
			SetWindowTitleNative(window, NativeUtf8.Encode(title));
		}

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_GetWindowSize(IntPtr window, out int w, out int h);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_SetWindowSize(IntPtr window, int w, int h);

		/// <summary>
		/// flags is 0 (windowed), SDL_WINDOW_FULLSCREEN or SDL_WINDOW_FULLSCREEN_DESKTOP.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_SetWindowFullscreen(IntPtr window, uint flags);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GetCurrentDisplayMode(int displayIndex, out SDL_DisplayMode mode);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GetNumDisplayModes(int displayIndex);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GetDisplayMode(int displayIndex, int modeIndex, out SDL_DisplayMode mode);

		/// <summary>
		/// The display that holds the window's centre, or a negative error code.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GetWindowDisplayIndex(IntPtr window);

		#endregion

		#region OpenGL (SDL_video.h)

		public enum SDL_GLattr
		{
			SDL_GL_RED_SIZE,
			SDL_GL_GREEN_SIZE,
			SDL_GL_BLUE_SIZE,
			SDL_GL_ALPHA_SIZE,
			SDL_GL_BUFFER_SIZE,
			SDL_GL_DOUBLEBUFFER,
			SDL_GL_DEPTH_SIZE,
			SDL_GL_STENCIL_SIZE,
			SDL_GL_ACCUM_RED_SIZE,
			SDL_GL_ACCUM_GREEN_SIZE,
			SDL_GL_ACCUM_BLUE_SIZE,
			SDL_GL_ACCUM_ALPHA_SIZE,
			SDL_GL_STEREO,
			SDL_GL_MULTISAMPLEBUFFERS,
			SDL_GL_MULTISAMPLESAMPLES,
			SDL_GL_ACCELERATED_VISUAL,
			SDL_GL_RETAINED_BACKING,
			SDL_GL_CONTEXT_MAJOR_VERSION,
			SDL_GL_CONTEXT_MINOR_VERSION,
			SDL_GL_CONTEXT_EGL,
			SDL_GL_CONTEXT_FLAGS,
			SDL_GL_CONTEXT_PROFILE_MASK,
			SDL_GL_SHARE_WITH_CURRENT_CONTEXT,
			SDL_GL_FRAMEBUFFER_SRGB_CAPABLE
		}

		[Flags]
		public enum SDL_GLprofile
		{
			SDL_GL_CONTEXT_PROFILE_CORE = 0x0001,
			SDL_GL_CONTEXT_PROFILE_COMPATIBILITY = 0x0002,
			SDL_GL_CONTEXT_PROFILE_ES = 0x0004
		}

		/// <summary>
		/// Set before the window is created; the context made for it then follows these values.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GL_SetAttribute(SDL_GLattr attr, int value);

		/// <summary>
		/// Reads the value of the current context.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GL_GetAttribute(SDL_GLattr attr, out int value);

		/// <summary>
		/// Creates a context for the window and makes it current; IntPtr.Zero on failure.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr SDL_GL_CreateContext(IntPtr window);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_GL_DeleteContext(IntPtr context);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GL_MakeCurrent(IntPtr window, IntPtr context);

		/// <summary>
		/// 0 off, 1 synchronised with the vertical retrace, -1 adaptive.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_GL_SetSwapInterval(int interval);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_GL_SwapWindow(IntPtr window);

		[DllImport(nativeLibName, EntryPoint = "SDL_GL_GetProcAddress", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr GL_GetProcAddressNative(byte[] proc);

		/// <summary>
		/// The address of a GL function of the loaded GL library, IntPtr.Zero when it has none.
		/// </summary>
		public static IntPtr SDL_GL_GetProcAddress(string proc)
		{
			return GL_GetProcAddressNative(NativeUtf8.Encode(proc));
		}

		#endregion

		#region SDL_rect.h, SDL_pixels.h, SDL_blendmode.h, SDL_surface.h

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_Rect
		{
			public int x;
			public int y;
			public int w;
			public int h;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_Color
		{
			public byte r;
			public byte g;
			public byte b;
			public byte a;
		}

		/// <summary>
		/// Read through the format pointer of an SDL_Surface; palette is an SDL_Palette pointer, zero
		/// for formats without a palette.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_PixelFormat
		{
			public uint format;
			public IntPtr palette;
			public byte BitsPerPixel;
			public byte BytesPerPixel;
			public ushort padding;
			public uint Rmask;
			public uint Gmask;
			public uint Bmask;
			public uint Amask;
			public byte Rloss;
			public byte Gloss;
			public byte Bloss;
			public byte Aloss;
			public byte Rshift;
			public byte Gshift;
			public byte Bshift;
			public byte Ashift;
			public int refcount;
			public IntPtr next;
		}

		/// <summary>
		/// Read through a surface pointer. pixels is valid while the surface is locked (surfaces
		/// that need no lock keep it valid always); a row is pitch bytes long.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_Surface
		{
			public uint flags;
			public IntPtr format;
			public int w;
			public int h;
			public int pitch;
			public IntPtr pixels;
			public IntPtr userdata;
			public int locked;
			public IntPtr list_blitmap;
			public SDL_Rect clip_rect;
			public IntPtr map;
			public int refcount;
		}

		/// <summary>
		/// The packed formats in which bytes lie R, G, B, A in memory on a little-endian machine
		/// (ABGR8888) or B, G, R, A (ARGB8888).
		/// </summary>
		public const uint SDL_PIXELFORMAT_ARGB8888 = 0x16362004;
		public const uint SDL_PIXELFORMAT_RGBA8888 = 0x16462004;
		public const uint SDL_PIXELFORMAT_ABGR8888 = 0x16762004;
		public const uint SDL_PIXELFORMAT_BGRA8888 = 0x16862004;

		public enum SDL_BlendMode
		{
			SDL_BLENDMODE_NONE = 0x00000000,
			SDL_BLENDMODE_BLEND = 0x00000001,
			SDL_BLENDMODE_ADD = 0x00000002,
			SDL_BLENDMODE_MOD = 0x00000004,
			SDL_BLENDMODE_MUL = 0x00000008
		}

		/// <summary>
		/// Masks all 0 take the default masks for depth; depth 8 gives a palettised surface.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr SDL_CreateRGBSurface(uint flags, int width, int height, int depth, uint Rmask, uint Gmask, uint Bmask, uint Amask);

		/// <summary>
		/// Returns a new surface in the given format; the source stays and is freed by the caller.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr SDL_ConvertSurfaceFormat(IntPtr src, uint pixel_format, uint flags);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_FreeSurface(IntPtr surface);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_LockSurface(IntPtr surface);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_UnlockSurface(IntPtr surface);

		/// <summary>
		/// color is a raw pixel value of the surface's format.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_FillRect(IntPtr dst, ref SDL_Rect rect, uint color);

		/// <summary>
		/// srcrect IntPtr.Zero copies the whole source; only x and y of dstrect are read, and SDL
		/// writes the clipped rectangle back into it.
		/// </summary>
		[DllImport(nativeLibName, EntryPoint = "SDL_UpperBlit", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_BlitSurface(IntPtr src, IntPtr srcrect, IntPtr dst, ref SDL_Rect dstrect);

		[DllImport(nativeLibName, EntryPoint = "SDL_UpperBlit", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_BlitSurface(IntPtr src, ref SDL_Rect srcrect, IntPtr dst, ref SDL_Rect dstrect);

		/// <summary>
		/// Stretches srcrect to fill dstrect.
		/// </summary>
		[DllImport(nativeLibName, EntryPoint = "SDL_UpperBlitScaled", CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_BlitScaled(IntPtr src, ref SDL_Rect srcrect, IntPtr dst, ref SDL_Rect dstrect);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_SetSurfaceAlphaMod(IntPtr surface, byte alpha);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_SetSurfaceBlendMode(IntPtr surface, SDL_BlendMode blendMode);

		/// <summary>
		/// palette is the palette pointer of an SDL_PixelFormat.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_SetPaletteColors(IntPtr palette, [In] SDL_Color[] colors, int firstcolor, int ncolors);

		#endregion

		#region SDL_rwops.h

		/// <summary>
		/// A read-only stream over memory the caller keeps alive (and pinned) until SDL_RWclose.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr SDL_RWFromConstMem(IntPtr mem, int size);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_RWclose(IntPtr context);

		#endregion

		#region SDL_clipboard.h

		[DllImport(nativeLibName, EntryPoint = "SDL_SetClipboardText", CallingConvention = CallingConvention.Cdecl)]
		static extern int SetClipboardTextNative(byte[] text);

		public static int SDL_SetClipboardText(string text)
		{
			return SetClipboardTextNative(NativeUtf8.Encode(text));
		}

		[DllImport(nativeLibName, EntryPoint = "SDL_GetClipboardText", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr GetClipboardTextNative();

		/// <summary>
		/// An empty string when the clipboard is empty, null when SDL could not get it.
		/// </summary>
		public static string SDL_GetClipboardText()
		{
			IntPtr text = GetClipboardTextNative();
			string result = NativeUtf8.Decode(text);
			// SDL hands over a copy that the caller frees.
			if (text != IntPtr.Zero)
				SDL_free(text);
			return result;
		}

		#endregion

		#region SDL_keyboard.h, SDL_mouse.h

		/// <summary>
		/// A pointer to SDL's own array of key states, one byte per SDL_Scancode (1 down, 0 up);
		/// numkeys is its length. It changes as events are pumped.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr SDL_GetKeyboardState(out int numkeys);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern SDL_Keymod SDL_GetModState();

		/// <summary>
		/// The key code the current layout gives the key at a scancode.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern SDL_Keycode SDL_GetKeyFromScancode(SDL_Scancode scancode);

		public const uint SDL_BUTTON_LEFT = 1;
		public const uint SDL_BUTTON_MIDDLE = 2;
		public const uint SDL_BUTTON_RIGHT = 3;
		public const uint SDL_BUTTON_X1 = 4;
		public const uint SDL_BUTTON_X2 = 5;
		public const uint SDL_BUTTON_LMASK = 1 << ((int)SDL_BUTTON_LEFT - 1);
		public const uint SDL_BUTTON_MMASK = 1 << ((int)SDL_BUTTON_MIDDLE - 1);
		public const uint SDL_BUTTON_RMASK = 1 << ((int)SDL_BUTTON_RIGHT - 1);
		public const uint SDL_BUTTON_X1MASK = 1 << ((int)SDL_BUTTON_X1 - 1);
		public const uint SDL_BUTTON_X2MASK = 1 << ((int)SDL_BUTTON_X2 - 1);

		/// <summary>
		/// Returns the button mask (SDL_BUTTON_*MASK); x and y relative to the focused window.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern uint SDL_GetMouseState(out int x, out int y);

		#endregion

		#region SDL_joystick.h, SDL_gamecontroller.h

		public enum SDL_GameControllerButton
		{
			SDL_CONTROLLER_BUTTON_INVALID = -1,
			SDL_CONTROLLER_BUTTON_A,
			SDL_CONTROLLER_BUTTON_B,
			SDL_CONTROLLER_BUTTON_X,
			SDL_CONTROLLER_BUTTON_Y,
			SDL_CONTROLLER_BUTTON_BACK,
			SDL_CONTROLLER_BUTTON_GUIDE,
			SDL_CONTROLLER_BUTTON_START,
			SDL_CONTROLLER_BUTTON_LEFTSTICK,
			SDL_CONTROLLER_BUTTON_RIGHTSTICK,
			SDL_CONTROLLER_BUTTON_LEFTSHOULDER,
			SDL_CONTROLLER_BUTTON_RIGHTSHOULDER,
			SDL_CONTROLLER_BUTTON_DPAD_UP,
			SDL_CONTROLLER_BUTTON_DPAD_DOWN,
			SDL_CONTROLLER_BUTTON_DPAD_LEFT,
			SDL_CONTROLLER_BUTTON_DPAD_RIGHT,
			SDL_CONTROLLER_BUTTON_MISC1,
			SDL_CONTROLLER_BUTTON_PADDLE1,
			SDL_CONTROLLER_BUTTON_PADDLE2,
			SDL_CONTROLLER_BUTTON_PADDLE3,
			SDL_CONTROLLER_BUTTON_PADDLE4,
			SDL_CONTROLLER_BUTTON_TOUCHPAD,
			SDL_CONTROLLER_BUTTON_MAX
		}

		public enum SDL_GameControllerAxis
		{
			SDL_CONTROLLER_AXIS_INVALID = -1,
			SDL_CONTROLLER_AXIS_LEFTX,
			SDL_CONTROLLER_AXIS_LEFTY,
			SDL_CONTROLLER_AXIS_RIGHTX,
			SDL_CONTROLLER_AXIS_RIGHTY,
			SDL_CONTROLLER_AXIS_TRIGGERLEFT,
			SDL_CONTROLLER_AXIS_TRIGGERRIGHT,
			SDL_CONTROLLER_AXIS_MAX
		}

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_NumJoysticks();

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern SDL_bool SDL_IsGameController(int joystick_index);

		/// <summary>
		/// joystick_index counts 0 to SDL_NumJoysticks() - 1; the result is IntPtr.Zero on failure.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr SDL_GameControllerOpen(int joystick_index);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_GameControllerClose(IntPtr gamecontroller);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr SDL_GameControllerGetJoystick(IntPtr gamecontroller);

		[DllImport(nativeLibName, EntryPoint = "SDL_GameControllerName", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr GameControllerNameNative(IntPtr gamecontroller);

		/// <summary>
		/// The name of the controller's mapping, or null when it has none.
		/// </summary>
		public static string SDL_GameControllerName(IntPtr gamecontroller)
		{
			return NativeUtf8.Decode(GameControllerNameNative(gamecontroller));
		}

		/// <summary>
		/// The USB vendor and product ids; 0 when unknown.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern ushort SDL_GameControllerGetVendor(IntPtr gamecontroller);

		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern ushort SDL_GameControllerGetProduct(IntPtr gamecontroller);

		/// <summary>
		/// The instance id that controller events carry in their which member.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_JoystickInstanceID(IntPtr joystick);

		/// <summary>
		/// 1 pressed, 0 released.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern byte SDL_GameControllerGetButton(IntPtr gamecontroller, SDL_GameControllerButton button);

		/// <summary>
		/// Sticks -32768 to 32767, triggers 0 to 32767.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern short SDL_GameControllerGetAxis(IntPtr gamecontroller, SDL_GameControllerAxis axis);

		#endregion
	}
}
