using System;
using System.Runtime.InteropServices;
using SDL2;

namespace Brivizo
{
	/// <summary>
	/// The SDL window a game draws in, made for an OpenGL context. Window holds its SDL handle.
	/// </summary>
	public class FNAWindow : IDisposable
	{
		/// <summary>
		/// Set when no sound device could be opened; the audio then only keeps time.
		/// </summary>
		public static bool NoAudioHardware;

		public FNAWindow(string title, int width, int height, bool resizable)
		{
			SDL.SDL_GL_SetAttribute(SDL.SDL_GLattr.SDL_GL_DOUBLEBUFFER, 1);
			var flags = SDL.SDL_WindowFlags.SDL_WINDOW_OPENGL | SDL.SDL_WindowFlags.SDL_WINDOW_SHOWN;
			if (resizable)
				flags |= SDL.SDL_WindowFlags.SDL_WINDOW_RESIZABLE;
			IntPtr handle = SDL.SDL_CreateWindow(title ?? "", SDL.SDL_WINDOWPOS_CENTERED, SDL.SDL_WINDOWPOS_CENTERED, width, height, flags);
			if (handle == IntPtr.Zero)
				throw new GraphicsDeviceException("SDL could not open a window: " + SDL.SDL_GetError());
			Window = new HandleRef(this, handle);
		}

		public HandleRef Window { get; private set; }

		public string Title
		{
			set { SDL.SDL_SetWindowTitle(Window.Handle, value ?? ""); }
		}

		public void GetSize(out int width, out int height)
		{
			SDL.SDL_GetWindowSize(Window.Handle, out width, out height);
		}

		/// <summary>
		/// FullScreen switches the display to the mode nearest the given size; BorderlessWindow keeps
		/// the desktop mode and ignores the size.
		/// </summary>
		public void SetScreen(ScreenState state, int width, int height)
		{
			switch (state)
			{
				case ScreenState.FullScreen:
					SDL.SDL_SetWindowSize(Window.Handle, width, height);
					SDL.SDL_SetWindowFullscreen(Window.Handle, (uint)SDL.SDL_WindowFlags.SDL_WINDOW_FULLSCREEN);
					break;
				case ScreenState.BorderlessWindow:
					SDL.SDL_SetWindowFullscreen(Window.Handle, (uint)SDL.SDL_WindowFlags.SDL_WINDOW_FULLSCREEN_DESKTOP);
					break;
				default:
					SDL.SDL_SetWindowFullscreen(Window.Handle, 0);
					SDL.SDL_SetWindowSize(Window.Handle, width, height);
					break;
			}
		}

		public void Dispose()
		{
			if (Window.Handle == IntPtr.Zero)
				return;
			SDL.SDL_DestroyWindow(Window.Handle);
			Window = new HandleRef(this, IntPtr.Zero);
		}
	}
}
