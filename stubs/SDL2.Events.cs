// Stand-in binding of SDL2 (events, keyboard and controller event data), written for this project from its
// callers in 005_Brivizo and the C headers of Debian's libsdl2-dev (SDL_events.h, SDL_keyboard.h, SDL_keycode.h,
// SDL_scancode.h). The rest of the binding is in SDL2.cs.
using System;
using System.Runtime.InteropServices;

namespace SDL2
{
	public static partial class SDL
	{
		#region SDL_events.h

		public const byte SDL_RELEASED = 0;
		public const byte SDL_PRESSED = 1;

		/// <summary>
		/// SDL also defines gesture, audio-device, sensor and render event types, which this stub
		/// leaves out; such events arrive here as unnamed values.
		/// </summary>
		public enum SDL_EventType : uint
		{
			SDL_FIRSTEVENT = 0,
			SDL_QUIT = 0x100,
			SDL_APP_TERMINATING,
			SDL_APP_LOWMEMORY,
			SDL_APP_WILLENTERBACKGROUND,
			SDL_APP_DIDENTERBACKGROUND,
			SDL_APP_WILLENTERFOREGROUND,
			SDL_APP_DIDENTERFOREGROUND,
			SDL_LOCALECHANGED,
			SDL_DISPLAYEVENT = 0x150,
			SDL_WINDOWEVENT = 0x200,
			SDL_SYSWMEVENT,
			SDL_KEYDOWN = 0x300,
			SDL_KEYUP,
			SDL_TEXTEDITING,
			SDL_TEXTINPUT,
			SDL_KEYMAPCHANGED,
			SDL_MOUSEMOTION = 0x400,
			SDL_MOUSEBUTTONDOWN,
			SDL_MOUSEBUTTONUP,
			SDL_MOUSEWHEEL,
			SDL_JOYAXISMOTION = 0x600,
			SDL_JOYBALLMOTION,
			SDL_JOYHATMOTION,
			SDL_JOYBUTTONDOWN,
			SDL_JOYBUTTONUP,
			SDL_JOYDEVICEADDED,
			SDL_JOYDEVICEREMOVED,
			SDL_CONTROLLERAXISMOTION = 0x650,
			SDL_CONTROLLERBUTTONDOWN,
			SDL_CONTROLLERBUTTONUP,
			SDL_CONTROLLERDEVICEADDED,
			SDL_CONTROLLERDEVICEREMOVED,
			SDL_CONTROLLERDEVICEREMAPPED,
			SDL_FINGERDOWN = 0x700,
			SDL_FINGERUP,
			SDL_FINGERMOTION,
			SDL_CLIPBOARDUPDATE = 0x900,
			SDL_DROPFILE = 0x1000,
			SDL_DROPTEXT,
			SDL_DROPBEGIN,
			SDL_DROPCOMPLETE,
			SDL_USEREVENT = 0x8000,
			SDL_LASTEVENT = 0xFFFF
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_WindowEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public uint windowID;
			public SDL_WindowEventID @event;
			byte padding1;
			byte padding2;
			byte padding3;
			public int data1;
			public int data2;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_Keysym
		{
			public SDL_Scancode scancode;
			public SDL_Keycode sym;
			public SDL_Keymod mod;
			public uint unused;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_KeyboardEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public uint windowID;
			public byte state;
			public byte repeat;
			byte padding2;
			byte padding3;
			public SDL_Keysym keysym;
		}

		public const int SDL_TEXTINPUTEVENT_TEXT_SIZE = 32;

		/// <summary>
		/// text holds NUL-terminated UTF-8.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public unsafe struct SDL_TextInputEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public uint windowID;
			public fixed byte text[SDL_TEXTINPUTEVENT_TEXT_SIZE];
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_MouseMotionEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public uint windowID;
			public uint which;
			public uint state;
			public int x;
			public int y;
			public int xrel;
			public int yrel;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_MouseButtonEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public uint windowID;
			public uint which;
			public byte button;
			public byte state;
			public byte clicks;
			byte padding1;
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_MouseWheelEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public uint windowID;
			public uint which;
			public int x;
			public int y;
			public uint direction;
			public float preciseX;
			public float preciseY;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_ControllerAxisEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public int which;
			public byte axis;
			byte padding1;
			byte padding2;
			byte padding3;
			public short value;
			ushort padding4;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_ControllerButtonEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public int which;
			public byte button;
			public byte state;
			byte padding1;
			byte padding2;
		}

		/// <summary>
		/// which is the joystick index for SDL_CONTROLLERDEVICEADDED and the instance id otherwise.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_ControllerDeviceEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public int which;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_QuitEvent
		{
			public SDL_EventType type;
			public uint timestamp;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SDL_UserEvent
		{
			public SDL_EventType type;
			public uint timestamp;
			public uint windowID;
			public int code;
			public IntPtr data1;
			public IntPtr data2;
		}

		/// <summary>
		/// The union of the event structures; type tells which member is filled. 56 bytes, as in the
		/// header.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 56)]
		public struct SDL_Event
		{
			/// <summary>
			/// SDL's union also holds structures for display, text-editing, joystick, touch,
			/// gesture, drop, sensor and window-manager events. This stub has no members for them,
			/// so for those events only type can be read here.
			/// </summary>
			[FieldOffset(0)] public SDL_EventType type;
			[FieldOffset(0)] public SDL_WindowEvent window;
			[FieldOffset(0)] public SDL_KeyboardEvent key;
			[FieldOffset(0)] public SDL_TextInputEvent text;
			[FieldOffset(0)] public SDL_MouseMotionEvent motion;
			[FieldOffset(0)] public SDL_MouseButtonEvent button;
			[FieldOffset(0)] public SDL_MouseWheelEvent wheel;
			[FieldOffset(0)] public SDL_ControllerAxisEvent caxis;
			[FieldOffset(0)] public SDL_ControllerButtonEvent cbutton;
			[FieldOffset(0)] public SDL_ControllerDeviceEvent cdevice;
			[FieldOffset(0)] public SDL_QuitEvent quit;
			[FieldOffset(0)] public SDL_UserEvent user;
		}

		/// <summary>
		/// Called with the userdata given on registration and a pointer to the SDL_Event; for an
		/// event watch the return value is ignored. SDL may call it on the thread that pushes the
		/// event.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int SDL_EventFilter(IntPtr userdata, IntPtr sdlevent);

		/// <summary>
		/// Returns 1 when an event was taken from the queue, 0 when the queue is empty.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_PollEvent(out SDL_Event sdlevent);

		/// <summary>
		/// Returns 1 on success, 0 when the event was filtered, negative on error.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern int SDL_PushEvent(ref SDL_Event sdlevent);

		/// <summary>
		/// state 1 enables the event type, 0 drops it, -1 only queries; returns the former state.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern byte SDL_EventState(SDL_EventType type, int state);

		/// <summary>
		/// SDL keeps only the native function pointer: the caller keeps the delegate alive until
		/// SDL_DelEventWatch.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_AddEventWatch(SDL_EventFilter filter, IntPtr userdata);

		/// <summary>
		/// Removes the watch registered with the same filter and userdata.
		/// </summary>
		[DllImport(nativeLibName, CallingConvention = CallingConvention.Cdecl)]
		public static extern void SDL_DelEventWatch(SDL_EventFilter filter, IntPtr userdata);

		#endregion

		#region SDL_keycode.h, SDL_scancode.h

		[Flags]
		public enum SDL_Keymod : ushort
		{
			KMOD_NONE = 0x0000,
			KMOD_LSHIFT = 0x0001,
			KMOD_RSHIFT = 0x0002,
			KMOD_LCTRL = 0x0040,
			KMOD_RCTRL = 0x0080,
			KMOD_LALT = 0x0100,
			KMOD_RALT = 0x0200,
			KMOD_LGUI = 0x0400,
			KMOD_RGUI = 0x0800,
			KMOD_NUM = 0x1000,
			KMOD_CAPS = 0x2000,
			KMOD_MODE = 0x4000,
			KMOD_SCROLL = 0x8000,
			KMOD_CTRL = KMOD_LCTRL | KMOD_RCTRL,
			KMOD_SHIFT = KMOD_LSHIFT | KMOD_RSHIFT,
			KMOD_ALT = KMOD_LALT | KMOD_RALT,
			KMOD_GUI = KMOD_LGUI | KMOD_RGUI
		}

		/// <summary>
		/// Physical key positions of the standard keyboard (letters, digits, editing and function
		/// keys, keypad, modifiers). Other keys arrive as numbers outside these members.
		/// </summary>
		public enum SDL_Scancode
		{
			SDL_SCANCODE_UNKNOWN = 0,
			SDL_SCANCODE_A = 4,
			SDL_SCANCODE_B = 5,
			SDL_SCANCODE_C = 6,
			SDL_SCANCODE_D = 7,
			SDL_SCANCODE_E = 8,
			SDL_SCANCODE_F = 9,
			SDL_SCANCODE_G = 10,
			SDL_SCANCODE_H = 11,
			SDL_SCANCODE_I = 12,
			SDL_SCANCODE_J = 13,
			SDL_SCANCODE_K = 14,
			SDL_SCANCODE_L = 15,
			SDL_SCANCODE_M = 16,
			SDL_SCANCODE_N = 17,
			SDL_SCANCODE_O = 18,
			SDL_SCANCODE_P = 19,
			SDL_SCANCODE_Q = 20,
			SDL_SCANCODE_R = 21,
			SDL_SCANCODE_S = 22,
			SDL_SCANCODE_T = 23,
			SDL_SCANCODE_U = 24,
			SDL_SCANCODE_V = 25,
			SDL_SCANCODE_W = 26,
			SDL_SCANCODE_X = 27,
			SDL_SCANCODE_Y = 28,
			SDL_SCANCODE_Z = 29,
			SDL_SCANCODE_1 = 30,
			SDL_SCANCODE_2 = 31,
			SDL_SCANCODE_3 = 32,
			SDL_SCANCODE_4 = 33,
			SDL_SCANCODE_5 = 34,
			SDL_SCANCODE_6 = 35,
			SDL_SCANCODE_7 = 36,
			SDL_SCANCODE_8 = 37,
			SDL_SCANCODE_9 = 38,
			SDL_SCANCODE_0 = 39,
			SDL_SCANCODE_RETURN = 40,
			SDL_SCANCODE_ESCAPE = 41,
			SDL_SCANCODE_BACKSPACE = 42,
			SDL_SCANCODE_TAB = 43,
			SDL_SCANCODE_SPACE = 44,
			SDL_SCANCODE_MINUS = 45,
			SDL_SCANCODE_EQUALS = 46,
			SDL_SCANCODE_LEFTBRACKET = 47,
			SDL_SCANCODE_RIGHTBRACKET = 48,
			SDL_SCANCODE_BACKSLASH = 49,
			SDL_SCANCODE_NONUSHASH = 50,
			SDL_SCANCODE_SEMICOLON = 51,
			SDL_SCANCODE_APOSTROPHE = 52,
			SDL_SCANCODE_GRAVE = 53,
			SDL_SCANCODE_COMMA = 54,
			SDL_SCANCODE_PERIOD = 55,
			SDL_SCANCODE_SLASH = 56,
			SDL_SCANCODE_CAPSLOCK = 57,
			SDL_SCANCODE_F1 = 58,
			SDL_SCANCODE_F2 = 59,
			SDL_SCANCODE_F3 = 60,
			SDL_SCANCODE_F4 = 61,
			SDL_SCANCODE_F5 = 62,
			SDL_SCANCODE_F6 = 63,
			SDL_SCANCODE_F7 = 64,
			SDL_SCANCODE_F8 = 65,
			SDL_SCANCODE_F9 = 66,
			SDL_SCANCODE_F10 = 67,
			SDL_SCANCODE_F11 = 68,
			SDL_SCANCODE_F12 = 69,
			SDL_SCANCODE_PRINTSCREEN = 70,
			SDL_SCANCODE_SCROLLLOCK = 71,
			SDL_SCANCODE_PAUSE = 72,
			SDL_SCANCODE_INSERT = 73,
			SDL_SCANCODE_HOME = 74,
			SDL_SCANCODE_PAGEUP = 75,
			SDL_SCANCODE_DELETE = 76,
			SDL_SCANCODE_END = 77,
			SDL_SCANCODE_PAGEDOWN = 78,
			SDL_SCANCODE_RIGHT = 79,
			SDL_SCANCODE_LEFT = 80,
			SDL_SCANCODE_DOWN = 81,
			SDL_SCANCODE_UP = 82,
			SDL_SCANCODE_NUMLOCKCLEAR = 83,
			SDL_SCANCODE_KP_DIVIDE = 84,
			SDL_SCANCODE_KP_MULTIPLY = 85,
			SDL_SCANCODE_KP_MINUS = 86,
			SDL_SCANCODE_KP_PLUS = 87,
			SDL_SCANCODE_KP_ENTER = 88,
			SDL_SCANCODE_KP_1 = 89,
			SDL_SCANCODE_KP_2 = 90,
			SDL_SCANCODE_KP_3 = 91,
			SDL_SCANCODE_KP_4 = 92,
			SDL_SCANCODE_KP_5 = 93,
			SDL_SCANCODE_KP_6 = 94,
			SDL_SCANCODE_KP_7 = 95,
			SDL_SCANCODE_KP_8 = 96,
			SDL_SCANCODE_KP_9 = 97,
			SDL_SCANCODE_KP_0 = 98,
			SDL_SCANCODE_KP_PERIOD = 99,
			SDL_SCANCODE_NONUSBACKSLASH = 100,
			SDL_SCANCODE_APPLICATION = 101,
			SDL_SCANCODE_LCTRL = 224,
			SDL_SCANCODE_LSHIFT = 225,
			SDL_SCANCODE_LALT = 226,
			SDL_SCANCODE_LGUI = 227,
			SDL_SCANCODE_RCTRL = 228,
			SDL_SCANCODE_RSHIFT = 229,
			SDL_SCANCODE_RALT = 230,
			SDL_SCANCODE_RGUI = 231
		}

		/// <summary>
		/// Keycodes without a character are the scancode with this bit set.
		/// </summary>
		public const int SDLK_SCANCODE_MASK = 1 << 30;

		/// <summary>
		/// Layout-dependent key values of the same keys: the character the key types (lower case),
		/// or its scancode with SDLK_SCANCODE_MASK.
		/// </summary>
		public enum SDL_Keycode
		{
			/// <summary>
			/// SDL names many more keycodes than this stub, such as F13 and up, media and power
			/// keys; those arrive as unnamed values.
			/// </summary>
			SDLK_UNKNOWN = 0,
			SDLK_RETURN = 13,
			SDLK_ESCAPE = 27,
			SDLK_BACKSPACE = 8,
			SDLK_TAB = 9,
			SDLK_SPACE = 32,
			SDLK_EXCLAIM = 33,
			SDLK_QUOTEDBL = 34,
			SDLK_HASH = 35,
			SDLK_PERCENT = 37,
			SDLK_DOLLAR = 36,
			SDLK_AMPERSAND = 38,
			SDLK_QUOTE = 39,
			SDLK_LEFTPAREN = 40,
			SDLK_RIGHTPAREN = 41,
			SDLK_ASTERISK = 42,
			SDLK_PLUS = 43,
			SDLK_COMMA = 44,
			SDLK_MINUS = 45,
			SDLK_PERIOD = 46,
			SDLK_SLASH = 47,
			SDLK_0 = 48,
			SDLK_1 = 49,
			SDLK_2 = 50,
			SDLK_3 = 51,
			SDLK_4 = 52,
			SDLK_5 = 53,
			SDLK_6 = 54,
			SDLK_7 = 55,
			SDLK_8 = 56,
			SDLK_9 = 57,
			SDLK_COLON = 58,
			SDLK_SEMICOLON = 59,
			SDLK_LESS = 60,
			SDLK_EQUALS = 61,
			SDLK_GREATER = 62,
			SDLK_QUESTION = 63,
			SDLK_AT = 64,
			SDLK_LEFTBRACKET = 91,
			SDLK_BACKSLASH = 92,
			SDLK_RIGHTBRACKET = 93,
			SDLK_CARET = 94,
			SDLK_UNDERSCORE = 95,
			SDLK_BACKQUOTE = 96,
			SDLK_a = 97,
			SDLK_b = 98,
			SDLK_c = 99,
			SDLK_d = 100,
			SDLK_e = 101,
			SDLK_f = 102,
			SDLK_g = 103,
			SDLK_h = 104,
			SDLK_i = 105,
			SDLK_j = 106,
			SDLK_k = 107,
			SDLK_l = 108,
			SDLK_m = 109,
			SDLK_n = 110,
			SDLK_o = 111,
			SDLK_p = 112,
			SDLK_q = 113,
			SDLK_r = 114,
			SDLK_s = 115,
			SDLK_t = 116,
			SDLK_u = 117,
			SDLK_v = 118,
			SDLK_w = 119,
			SDLK_x = 120,
			SDLK_y = 121,
			SDLK_z = 122,
			SDLK_CAPSLOCK = 57 | SDLK_SCANCODE_MASK,
			SDLK_F1 = 58 | SDLK_SCANCODE_MASK,
			SDLK_F2 = 59 | SDLK_SCANCODE_MASK,
			SDLK_F3 = 60 | SDLK_SCANCODE_MASK,
			SDLK_F4 = 61 | SDLK_SCANCODE_MASK,
			SDLK_F5 = 62 | SDLK_SCANCODE_MASK,
			SDLK_F6 = 63 | SDLK_SCANCODE_MASK,
			SDLK_F7 = 64 | SDLK_SCANCODE_MASK,
			SDLK_F8 = 65 | SDLK_SCANCODE_MASK,
			SDLK_F9 = 66 | SDLK_SCANCODE_MASK,
			SDLK_F10 = 67 | SDLK_SCANCODE_MASK,
			SDLK_F11 = 68 | SDLK_SCANCODE_MASK,
			SDLK_F12 = 69 | SDLK_SCANCODE_MASK,
			SDLK_PRINTSCREEN = 70 | SDLK_SCANCODE_MASK,
			SDLK_SCROLLLOCK = 71 | SDLK_SCANCODE_MASK,
			SDLK_PAUSE = 72 | SDLK_SCANCODE_MASK,
			SDLK_INSERT = 73 | SDLK_SCANCODE_MASK,
			SDLK_HOME = 74 | SDLK_SCANCODE_MASK,
			SDLK_PAGEUP = 75 | SDLK_SCANCODE_MASK,
			SDLK_DELETE = 127,
			SDLK_END = 77 | SDLK_SCANCODE_MASK,
			SDLK_PAGEDOWN = 78 | SDLK_SCANCODE_MASK,
			SDLK_RIGHT = 79 | SDLK_SCANCODE_MASK,
			SDLK_LEFT = 80 | SDLK_SCANCODE_MASK,
			SDLK_DOWN = 81 | SDLK_SCANCODE_MASK,
			SDLK_UP = 82 | SDLK_SCANCODE_MASK,
			SDLK_NUMLOCKCLEAR = 83 | SDLK_SCANCODE_MASK,
			SDLK_KP_DIVIDE = 84 | SDLK_SCANCODE_MASK,
			SDLK_KP_MULTIPLY = 85 | SDLK_SCANCODE_MASK,
			SDLK_KP_MINUS = 86 | SDLK_SCANCODE_MASK,
			SDLK_KP_PLUS = 87 | SDLK_SCANCODE_MASK,
			SDLK_KP_ENTER = 88 | SDLK_SCANCODE_MASK,
			SDLK_KP_1 = 89 | SDLK_SCANCODE_MASK,
			SDLK_KP_2 = 90 | SDLK_SCANCODE_MASK,
			SDLK_KP_3 = 91 | SDLK_SCANCODE_MASK,
			SDLK_KP_4 = 92 | SDLK_SCANCODE_MASK,
			SDLK_KP_5 = 93 | SDLK_SCANCODE_MASK,
			SDLK_KP_6 = 94 | SDLK_SCANCODE_MASK,
			SDLK_KP_7 = 95 | SDLK_SCANCODE_MASK,
			SDLK_KP_8 = 96 | SDLK_SCANCODE_MASK,
			SDLK_KP_9 = 97 | SDLK_SCANCODE_MASK,
			SDLK_KP_0 = 98 | SDLK_SCANCODE_MASK,
			SDLK_KP_PERIOD = 99 | SDLK_SCANCODE_MASK,
			SDLK_APPLICATION = 101 | SDLK_SCANCODE_MASK,
			SDLK_LCTRL = 224 | SDLK_SCANCODE_MASK,
			SDLK_LSHIFT = 225 | SDLK_SCANCODE_MASK,
			SDLK_LALT = 226 | SDLK_SCANCODE_MASK,
			SDLK_LGUI = 227 | SDLK_SCANCODE_MASK,
			SDLK_RCTRL = 228 | SDLK_SCANCODE_MASK,
			SDLK_RSHIFT = 229 | SDLK_SCANCODE_MASK,
			SDLK_RALT = 230 | SDLK_SCANCODE_MASK,
			SDLK_RGUI = 231 | SDLK_SCANCODE_MASK
		}

		#endregion
	}
}
