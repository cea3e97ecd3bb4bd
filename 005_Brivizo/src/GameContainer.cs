using System;
using System.Collections.Generic;
using System.Diagnostics;
using Brivizo.Audio;
using Brivizo.FNAEXT;
using SDL2;

namespace Brivizo
{
	/// <summary>
	/// A game in its window. A program derives from it and calls Run, which opens the window and
	/// its graphics device, calls Init, BindKeys and LoadContent, then runs frames (events, file
	/// loads, content, audio, Update, Render, buffer swap) until Close or the window is closed, calls
	/// Exit and closes the window.
	/// Update and Render get the time since Run started and the time since the last frame.
	/// </summary>
	public class GameContainer : IDisposable
	{
		string title = "";
		bool vsync;
		VSyncStyle vsyncStyle;
		int width, height;
		ScreenState screenState = ScreenState.WindowedMode;
		ResolutionSwitch resolutionSwitch;
		bool running;

		FNAWindow window;
		FNAGraphicsDevice device;

		public GameContainer(int width, int height)
			: this(null, width, height)
		{
		}

		/// <summary>
		/// The anchor names the page element a game is placed in where it runs embedded in a page; a
		/// desktop window has none.
		/// </summary>
		public GameContainer(string anchor, int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		#region Lifecycle

		public void Run()
		{
			FNAPlatformEXT.Init();
			try
			{
				window = new FNAWindow(title, width, height, Resizable);
				device = new FNAGraphicsDevice(window);
				GraphicsDevice = new GraphicsDevice(device, width, height);
				ApplySwapInterval();
				Input = new InputHandler();
				Content = new ContentManager(GraphicsDevice, "Content");
				if (AudioContext.PlatformAudio == null)
				{
					FNAWindow.NoAudioHardware = SDL.SDL_Init(SDL.SDL_INIT_AUDIO) != 0;
					AudioContext.Initialize();
				}
				AudioContext = new AudioContext();
				VideoContext = new Video.VideoContext();

				running = true;
				Init();
				BindKeys();
				LoadContent();

				var clock = Stopwatch.StartNew();
				var last = TimeSpan.Zero;
				while (running)
				{
					SDL.SDL_Event e;
					while (SDL.SDL_PollEvent(out e) != 0)
						HandleEvent(ref e);
					if (!running)
						break;
					CheckSize();
					File.EmptyQueue();
					File.Update();
					Content.FinalizeContent();
					AudioContext.Update();
					Input.Update();

					var now = clock.Elapsed;
					var elapsed = now - last;
					last = now;
					Update(now, elapsed);
					Render(now, elapsed);

					device.FinalizeGLCalls();
					device.SwapBuffers();

					if (resolutionSwitch != null)
						ApplyResolution();
				}
				Exit();
			}
			finally
			{
				CloseWindow();
			}
		}

		void HandleEvent(ref SDL.SDL_Event e)
		{
			Input.HandleEvent(ref e);
			if (e.type == SDL.SDL_EventType.SDL_QUIT)
				Close();
			else if (e.type == SDL.SDL_EventType.SDL_KEYDOWN && e.key.repeat == 0 && !DisableAltEnter &&
				e.key.keysym.sym == SDL.SDL_Keycode.SDLK_RETURN && (e.key.keysym.mod & SDL.SDL_Keymod.KMOD_ALT) != 0)
				SetResolution(screenState == ScreenState.WindowedMode ? ScreenState.FullScreen : ScreenState.WindowedMode);
		}

		/// <summary>
		/// Follows the size of the window, which the user, the window manager or a resolution switch
		/// may have changed.
		/// </summary>
		void CheckSize()
		{
			int w, h;
			window.GetSize(out w, out h);
			if (w == width && h == height)
				return;
			width = w;
			height = h;
			GraphicsDevice.SetBackbufferSize(w, h);
			if (OnResolutionChanged != null)
				OnResolutionChanged(this, w, h);
		}

		void ApplyResolution()
		{
			var request = resolutionSwitch;
			resolutionSwitch = null;
			window.SetScreen(request.Fullscreen, request.Width, request.Height);
			screenState = request.Fullscreen;
			CheckSize();
		}

		void ApplySwapInterval()
		{
			if (device == null)
				return;
			if (!vsync)
				SDL.SDL_GL_SetSwapInterval(0);
			else if (vsyncStyle != VSyncStyle.Adaptive || !device.AdaptiveVsyncSupported || SDL.SDL_GL_SetSwapInterval(-1) != 0)
				SDL.SDL_GL_SetSwapInterval(1);
		}

		void CloseWindow()
		{
			running = false;
			if (Content != null)
			{
				Content.Dispose();
				Content = null;
			}
			if (device != null)
			{
				SpriteBatch.DestroyIndexBuffer();
				if (GraphicsDevice.Current == GraphicsDevice)
					GraphicsDevice.Current = null;
				device.Dispose();
				device = null;
			}
			if (window != null)
			{
				window.Dispose();
				window = null;
			}
		}

		/// <summary>
		/// Ends Run after the frame under way.
		/// </summary>
		public void Close()
		{
			running = false;
		}

		/// <summary>
		/// Called once when the device is ready, before BindKeys and LoadContent.
		/// </summary>
		public virtual void Init()
		{
		}

		public virtual void BindKeys()
		{
		}

		public virtual void LoadContent()
		{
		}

		public virtual void Update(TimeSpan gameTime, TimeSpan elapsed)
		{
		}

		public virtual void Render(TimeSpan gameTime, TimeSpan elapsed)
		{
		}

		/// <summary>
		/// Called once after the last frame, while the device still draws.
		/// </summary>
		public virtual void Exit()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				CloseWindow();
		}

		#endregion

		#region Window and screen

		public event ResolutionChangedDelegate OnResolutionChanged;

		public string Title
		{
			get { return title; }
			set
			{
				title = value;
				if (window != null)
					window.Title = value;
			}
		}

		public bool VSync
		{
			get { return vsync; }
			set
			{
				vsync = value;
				ApplySwapInterval();
			}
		}

		public VSyncStyle VSyncStyle
		{
			get { return vsyncStyle; }
			set
			{
				vsyncStyle = value;
				ApplySwapInterval();
			}
		}

		/// <summary>
		/// Whether the user may resize the window; set it before Run.
		/// </summary>
		public bool Resizable { get; set; }

		/// <summary>
		/// Alt+Enter switches between the window and full screen unless this is set.
		/// </summary>
		public bool DisableAltEnter { get; set; }

		/// <summary>
		/// The size of the window in pixels.
		/// </summary>
		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		public ScreenState ScreenState
		{
			get { return screenState; }
		}

		/// <summary>
		/// Switches the screen state at the given size after the frame under way; OnResolutionChanged
		/// follows when the size changes.
		/// </summary>
		public void SetResolution(ScreenState state, int width, int height)
		{
			resolutionSwitch = new ResolutionSwitch(state, width, height);
		}

		public void SetResolution(ScreenState state)
		{
			SetResolution(state, width, height);
		}

		#endregion

		/// <summary>
		/// The device of the window, from Run on.
		/// </summary>
		public GraphicsDevice GraphicsDevice { get; private set; }

		/// <summary>
		/// The keyboard, mouse and gamepad binds of the game, from Run on.
		/// </summary>
		public InputHandler Input { get; private set; }

		/// <summary>
		/// The assets of the game, from the folder Content under the application's folder; from Run
		/// on, which pumps its loading every frame, and disposed when the window closes.
		/// </summary>
		public ContentManager Content { get; set; }

		/// <summary>
		/// The sound managers and master volume of the game, from Run on.
		/// </summary>
		public AudioContext AudioContext { get; private set; }

		/// <summary>
		/// The master volume of the game's videos, from Run on.
		/// </summary>
		public Video.VideoContext VideoContext { get; private set; }

		/// <summary>
		/// The display modes of the monitor that shows the window.
		/// </summary>
		public IEnumerable<Size> SupportedResolutions
		{
			get
			{
				int display = MonitorIndex;
				for (int i = 0; i < SDL.SDL_GetNumDisplayModes(display); i++)
				{
					SDL.SDL_DisplayMode mode;
					if (SDL.SDL_GetDisplayMode(display, i, out mode) == 0)
						yield return new Size(mode.w, mode.h);
				}
			}
		}

		/// <summary>
		/// The monitor that shows the window, 0 before Run.
		/// </summary>
		public int MonitorIndex
		{
			get { return window == null ? 0 : Math.Max(0, SDL.SDL_GetWindowDisplayIndex(window.Window.Handle)); }
		}
	}
}
