/*
 * Hosts the game loop. It binds keyboard and gamepad input, loads content, and owns the current
 * Mode, forwarding input, updates and rendering to it. A mode switch is requested by setting
 * nextMode, and Update applies it through a tween sequence: fade out, swap and start the new mode,
 * pause, then fade in. While that sequence runs, input handlers return early, mode updates stop
 * and the mode's game clock gets no elapsed time. Every input also sets Core's controller type,
 * which selects Core.MainFont. Render draws the mode into a fixed-size target and scales it by a
 * whole-number factor, centred in the window.
 */
using System;
using System.Collections.Generic;

using Brivizo;
using Brivizo.Audio;
using Brivizo.Tweening;

using SuperBernieWorld.Entities;
using SuperBernieWorld.Maps;

namespace SuperBernieWorld {
	public class Container : GameContainer {

		private SpriteBatch batch;

		private List<string> args;
		/// <summary>
		/// Stays false until content reports ready; until then Update returns early and Render
		/// skips the mode.
		/// </summary>
		private bool loaded = false;
		private Mode mode = null;
		/// <summary>
		/// A pending switch request. Update consumes and clears it, so a second request made before
		/// that Update replaces the first.
		/// </summary>
		private Mode nextMode = null;
		private TweenSequence transition;
		private const double transitionFadeSeconds = 1.0;
		private const double transitionPauseSeconds = 0.5;
		/// <summary>
		/// Multiplied into the final draw colour; the transition tweens drive it from 1 to 0 and
		/// back to 1.
		/// </summary>
		private double screenAlpha = 1f;

		/// <summary>
		/// Each stick axis's merged value from the previous frame, used to find the frame on which
		/// a stick first crosses axisThreshold.
		/// </summary>
		private Dictionary<GamepadAxis, double> lastAxisValue;
		/// <summary>
		/// Example: LeftX going from 0.2 to 0.5 fires one Navigate step, while holding it at 0.5 on
		/// later frames only keeps firing Move.
		/// </summary>
		private const double axisThreshold = 0.33;

		/// <summary>
		/// Inputs bound from these lists count as primary in Accept and Cancel; other accept or
		/// cancel inputs such as Space, Enter, Back or Start count as non-primary.
		/// </summary>
		private List<GamepadButtons> primaryAcceptButtons = new List<GamepadButtons>() { GamepadButtons.A, GamepadButtons.Y };
		private List<GamepadButtons> primaryCancelButtons = new List<GamepadButtons>() { GamepadButtons.X, GamepadButtons.B };
		private List<Key> primaryAcceptKeys = new List<Key>() { Key.X };
		private List<Key> primaryCancelKeys = new List<Key>() { Key.Z };

		public Container(string anchor, int width, int height, List<string> args)
			: base(anchor, width, height) {
			Console.WriteLine("Initializing SpeedrunHelper");
			SpeedrunHelper.Initialize();
			this.args = args;
			VSync = !Program.NoVSync;
			Title = "Super Bernie World";
			Resizable = true;
			if (Program.AdaptiveVSync) {
				VSyncStyle = VSyncStyle.Adaptive;
			}
			// Seeded with the four stick axes that Update reads and overwrites each frame.
			lastAxisValue = new Dictionary<GamepadAxis, double>() {
				{ GamepadAxis.LeftX, 0 },
				{ GamepadAxis.LeftY, 0 },
				{ GamepadAxis.RightX, 0 },
				{ GamepadAxis.RightY, 0 }
			};
			OnResolutionChanged += Container_OnResolutionChanged;
		}

		private void Container_OnResolutionChanged(GameContainer container, int width, int height) {
			// Keeps the viewport matching the window so that Render's scale and centring use the
			// new size.
			GraphicsDevice.Viewport = new Rectangle(0, 0, width, height);
		}

		public override void BindKeys() {
			Console.WriteLine("Binding keys");
			base.BindKeys();

			// The flag is set on all four pads, the same four that Update polls for stick input.
			Input.Gamepad((int)PlayerIndex.One).DisplayMappingWarning = true;
			Input.Gamepad((int)PlayerIndex.Two).DisplayMappingWarning = true;
			Input.Gamepad((int)PlayerIndex.Three).DisplayMappingWarning = true;
			Input.Gamepad((int)PlayerIndex.Four).DisplayMappingWarning = true;

			Input.SetDeadzoneProcessing(DeadzoneProcessingStyle.Axial);

			// Movement
			Input.Bind(Key.Up, InputType.Down, Move, InputDirection.Up);
			Input.Bind(Key.Down, InputType.Down, Move, InputDirection.Down);
			Input.Bind(Key.Left, InputType.Down, Move, InputDirection.Left);
			Input.Bind(Key.Right, InputType.Down, Move, InputDirection.Right);
			Input.Bind(Key.Left, InputType.Released, Navigate, InputDirection.Left);
			Input.Bind(Key.Up, InputType.Released, Navigate, InputDirection.Up);
			Input.Bind(Key.Right, InputType.Released, Navigate, InputDirection.Right);
			Input.Bind(Key.Down, InputType.Released, Navigate, InputDirection.Down);

			Input.Bind(Key.I, InputType.Down, Move, InputDirection.Up); // ijkl
			Input.Bind(Key.K, InputType.Down, Move, InputDirection.Down);
			Input.Bind(Key.J, InputType.Down, Move, InputDirection.Left);
			Input.Bind(Key.L, InputType.Down, Move, InputDirection.Right);
			Input.Bind(Key.J, InputType.Released, Navigate, InputDirection.Left);
			Input.Bind(Key.I, InputType.Released, Navigate, InputDirection.Up);
			Input.Bind(Key.L, InputType.Released, Navigate, InputDirection.Right);
			Input.Bind(Key.K, InputType.Released, Navigate, InputDirection.Down);

			// Buttons
			Input.Bind(primaryAcceptKeys[0], InputType.Down, MainButton);
			Input.Bind(primaryCancelKeys[0], InputType.Down, AltButton);
			Input.Bind(primaryAcceptKeys[0], InputType.Released, Accept);
			Input.Bind(primaryCancelKeys[0], InputType.Released, Cancel);
			Input.Bind(Key.Space, InputType.Released, Accept);
			Input.Bind(Key.Enter, InputType.Released, Accept);
			Input.Bind(Key.Backspace, InputType.Released, Cancel);
			Input.Bind(Key.Escape, InputType.Released, Cancel);

			// Gamepad
			Input.Bind(GamepadButtons.DpadUp, InputType.Down, Move, InputDirection.Up, -1);
			Input.Bind(GamepadButtons.DpadDown, InputType.Down, Move, InputDirection.Down, -1);
			Input.Bind(GamepadButtons.DpadLeft, InputType.Down, Move, InputDirection.Left, -1);
			Input.Bind(GamepadButtons.DpadRight, InputType.Down, Move, InputDirection.Right, -1);
			Input.Bind(GamepadButtons.DpadLeft, InputType.Released, Navigate, InputDirection.Left, -1);
			Input.Bind(GamepadButtons.DpadUp, InputType.Released, Navigate, InputDirection.Up, -1);
			Input.Bind(GamepadButtons.DpadRight, InputType.Released, Navigate, InputDirection.Right, -1);
			Input.Bind(GamepadButtons.DpadDown, InputType.Released, Navigate, InputDirection.Down, -1);

			Input.Bind(GamepadButtons.X, InputType.Down, AltButton);
			Input.Bind(GamepadButtons.A, InputType.Down, MainButton);
			Input.Bind(GamepadButtons.B, InputType.Down, AltButton);
			Input.Bind(GamepadButtons.Y, InputType.Down, MainButton);
			Input.Bind(GamepadButtons.X, InputType.Released, Cancel);
			Input.Bind(GamepadButtons.A, InputType.Released, Accept);
			Input.Bind(GamepadButtons.B, InputType.Released, Cancel);
			Input.Bind(GamepadButtons.Y, InputType.Released, Accept);
			Input.Bind(GamepadButtons.Back, InputType.Released, Cancel);
			Input.Bind(GamepadButtons.Start, InputType.Released, Accept);
		}

		/// <summary>
		/// Every handler below follows the same pattern: ignore input during a transition, record
		/// the sending device, then forward to the current mode if one exists.
		/// </summary>
		private void Move(InputEvent e) {
			if (Transitioning) return;
			ChangeInputDevice(e);
			if (mode != null) {
				// Info carries the direction passed as the extra argument to Input.Bind.
				mode.Move((InputDirection)e.Info);
			}
		}

		private void Navigate(InputEvent e) {
			if (Transitioning) return;
			ChangeInputDevice(e);
			if (mode != null) {
				mode.Navigate((InputDirection)e.Info);
			}
		}

		private void Accept(InputEvent e) {
			if (Transitioning) return;
			ChangeInputDevice(e);
			if (mode != null) {
				mode.OpenUrl(InputDevice.Keyboard);
				// Example: releasing X on the keyboard gives true and releasing Enter gives false;
				// on a gamepad, releasing A or Y gives true and releasing Start gives false.
				bool primary = (e.KeyBind != null && primaryAcceptKeys.Contains(((KeyBind)e.KeyBind).PhysicalKey)) || (e.GamepadBind != null && primaryAcceptButtons.Contains(((GamepadBind)e.GamepadBind).Button));
				mode.Accept(primary);
			}
		}

		private void Cancel(InputEvent e) {
			if (Transitioning) return;
			ChangeInputDevice(e);
			if (mode != null) {
				bool primary = (e.KeyBind != null && primaryCancelKeys.Contains(((KeyBind)e.KeyBind).PhysicalKey)) || (e.GamepadBind != null && primaryCancelButtons.Contains(((GamepadBind)e.GamepadBind).Button));
				mode.Cancel(primary);
			}
		}

		private void MainButton(InputEvent e) {
			if (Transitioning) return;
			ChangeInputDevice(e);
			if (mode != null) {
				mode.MainButton(e.IsHeld());
			}
		}

		private void AltButton(InputEvent e) {
			if (Transitioning) return;
			ChangeInputDevice(e);
			if (mode != null) {
				mode.AltButton(e.IsHeld());
			}
		}

		/// <summary>
		/// A null event is ignored, leaving the controller type unchanged.
		/// </summary>
		public void ChangeInputDevice(InputEvent e) {
			if (e == null) return;
			ChangeInputDevice(e.Device, e.Gamepad);
		}

		/// <summary>
		/// The controller type is chosen in three passes: first the vendor string, then a fixed
		/// list of pad GUIDs mapped to the USB pad type, then a per-OS default. Gamepad input with
		/// a null pad changes nothing.
		/// </summary>
		public void ChangeInputDevice(InputDevice device, Gamepad gp) {
			if (device == InputDevice.Keyboard) {
				Core.SwitchControllerType(ControllerType.Keyboard);
			} else if (device == InputDevice.Gamepad && gp != null) {
				bool found = false;
				switch (gp.Vendor) {
					case "Microsoft":
						Core.SwitchControllerType(ControllerType.XboxGamepad); found = true;
						break;
					case "SNES USB":
						Core.SwitchControllerType(ControllerType.SnesUsbGamepad); found = true;
						break;
					case "Nintendo":
						Core.SwitchControllerType(ControllerType.NintendoProGamepad); found = true;
						break;
					case "Sony":
						Core.SwitchControllerType(ControllerType.PlayStationGamepad); found = true;
						break;
				}
				if (!found) {
					switch (gp.Guid) {
						case "83056020":
						case "8f0e1330":
						case "100801e5":
						case "79001100":
						case "9b280300":
							Core.SwitchControllerType(ControllerType.SnesUsbGamepad); found = true;
							break;
					}
				}
				if (!found) {
					// The default label shares the desktop branch, so any OS not listed falls back
					// to the XInput type.
					switch (Platform.OS) {
						case "Windows":
						case "Mac OS X":
						case "Linux":
						default:
							Core.SwitchControllerType(ControllerType.XInputGamepad);
							break;
						case "Switch":
							Core.SwitchControllerType(ControllerType.NintendoProGamepad);
							break;
						case "Xbox 360":
						case "Xbox One":
							Core.SwitchControllerType(ControllerType.XboxGamepad);
							break;
						case "PlayStation 4":
						case "PlayStation 3":
						case "PS Vita":
							Core.SwitchControllerType(ControllerType.PlayStationGamepad);
							break;
					}
				}
			}
		}

		public override void LoadContent() {

			Console.WriteLine("Loading cutscenes");
			Cutscenes.Init();
			Console.WriteLine("Loading content");
			base.LoadContent();
			
			var size = 2048;
			// The same size is used for both dimensions of the font manager.
			GraphicsDevice.DefaultFontManager = new SpriteFontManager(GraphicsDevice, size, size);
			
			batch = new SpriteBatch(GraphicsDevice);

			Console.WriteLine("Initializing audio");
			// Audio has to be initialized before Core.LoadStoredVolume below, which writes volumes
			// into Audio's managers.
			Audio.Init(AudioContext);

			Console.WriteLine("Setting references");
			Core.GraphicsDevice = GraphicsDevice;
			Core.Container = this;
			Core.Content = Content;
			Console.WriteLine("Initializing Core");
			Core.Init();
			Console.WriteLine("Creating render targets");
			// Matches Core.ScreenWidth and Core.ScreenHeight; Render scales this fixed resolution
			// up to the window.
			Core.CreateRenderTargets(256, 240);
			
			Console.WriteLine("Initializing assets");
			Assets.Init(Content, AudioContext);

			// Any exception while restoring volume is swallowed, so startup continues with the
			// default volumes.
			try {
				Core.LoadStoredVolume();
			} catch { }
			
		}

		/// <summary>
		/// World 0 also resets the player to small. Example: world 1 passes 3 to Game and 2, 1 to
		/// PreLevel, and plays Cutscenes.Scenes[1] first. This only queues the mode; the switch
		/// happens in a later Update.
		/// </summary>
		public void StartGame(int world = 0) {
			if (world == 0) {
				Core.BernieState = BernieState.Small;
			}
			nextMode = new Cutscene(this, new PreLevel(this, new Game(this, world*3), world+1, 1), Cutscenes.Scenes[world]);
			SpeedrunHelper.State.GameStarted = 1;
		}

		public void StartTitle() {
			nextMode = new Titlescreen(this);
		}

		public void ChangeMode(Mode mode) {
			nextMode = mode;
		}
		/// <summary>
		/// The speedrun cutscene flag is cleared before every mode start.
		/// </summary>
		private void StartMode() {
			SpeedrunHelper.State.Cutscene = 0;
			mode.Start();
		}

		public override void Update(TimeSpan gameTime, TimeSpan elapsed) {
			base.Update(gameTime, elapsed);

			// Until content is ready the frame ends here, so no clock, tween, input or mode
			// processing takes place.
			if (!this.loaded) {
				if(Content.IsContentReady) {
					loaded = true;
					Assets.Loaded();
					// The first mode is a Disclaimer, started directly without a transition.
					mode = new Disclaimer(this);
					StartMode();
				} else {
					return;
				}
			}

			if (nextMode != null) {
				// Copied into a local because the lambdas run later, after nextMode has been
				// cleared.
				var _cached = nextMode;
				nextMode = null;
				// With DoTransition true on both modes, the timeline is a 1 s fade out, the swap
				// at its end, a 0.5 s pause, then a fade in of about 0.33 s. DoTransition false
				// makes the matching fade zero-length, but the pause remains.
				transition = Tween.Sequence(
					Tween.Double().From(1f).To(0f).Duration(mode.DoTransition ? transitionFadeSeconds : 0f).OnTick(v => {
						screenAlpha = v;
					}).OnFinish(() => {
						// The old mode is replaced only once the fade out has finished.
						mode.Stop();
						mode = _cached;
						StartMode();
						Audio.Music.StopAllInstances();
					}),
					Tween.Pause(transitionPauseSeconds),
					Tween.Double().From(0f).To(1f).OnTick(v => {
						screenAlpha = v;
					}).Duration(_cached.DoTransition ? transitionFadeSeconds / 3f : 0f)
				);
				transition.Start();
			}
			
			// During a transition the game clock gets zero elapsed time while real time, used for
			// input below, still advances. Otherwise the mode may adjust elapsed time through
			// GetElapsedGameTime.
			Time.Update(Transitioning ? TimeSpan.Zero : mode.GetElapsedGameTime(elapsed), elapsed);
			Tween.Update(Time.Game, gameTime);
			Input.ProcessInput(Time.Real);

			if (mode != null) {
				// Handle gamepad axis
				double cLeftX = 0f, cLeftY = 0f, cRightX = 0f, cRightY = 0f;
				// Sticks are merged across four pads. Edge detection compares each pad's value
				// with last frame's merged value, and the largest-magnitude value per axis becomes
				// the value stored for the next frame.
				for (int i = 0; i < 4; i++) {
					Gamepad gp = Input.Gamepad(i);
					foreach (Gamepad.Axis axis in gp.Axes) {
						GamepadAxis type = axis.Type;
						double val = axis.Value;
						// Edge trigger: Navigate fires only on the frame the magnitude first
						// reaches the threshold.
						if (Math.Abs(lastAxisValue[type]) < axisThreshold && Math.Abs(val) >= axisThreshold) {
							// use the value to determine whether to go left or right
							// and whether to navigate or move
							if (type == GamepadAxis.LeftX || type == GamepadAxis.RightX) {
								// x-axis
								ChangeInputDevice(InputDevice.Gamepad, gp);
								mode.Navigate(val < 0 ? InputDirection.Left : InputDirection.Right);
							}
							if (type == GamepadAxis.LeftY || type == GamepadAxis.RightY) {
								// y-axis
								ChangeInputDevice(InputDevice.Gamepad, gp);
								mode.Navigate(val > 0 ? InputDirection.Down : InputDirection.Up);
							}
						}
						if (Math.Abs(val) >= axisThreshold) {
							// constant input used for moving without letting go
							if (type == GamepadAxis.LeftY || type == GamepadAxis.RightY) {
								// y-axis
								ChangeInputDevice(InputDevice.Gamepad, gp);
								mode.Move(val > 0 ? InputDirection.Down : InputDirection.Up);
							}
							if (type == GamepadAxis.LeftX || type == GamepadAxis.RightX) {
								// x-axis
								ChangeInputDevice(InputDevice.Gamepad, gp);
								mode.Move(val < 0 ? InputDirection.Left : InputDirection.Right);
							}
						}

						// Save the stick with the greatest magnitude for analog movement
						if (type == GamepadAxis.LeftX) {
							if (Math.Abs(val) > Math.Abs(cLeftX)) cLeftX = val;
						} else if (type == GamepadAxis.LeftY) {
							if (Math.Abs(val) > Math.Abs(cLeftY)) cLeftY = val;
						} else if (type == GamepadAxis.RightX) {
							if (Math.Abs(val) > Math.Abs(cRightX)) cRightX = val;
						} else if (type == GamepadAxis.RightY) {
							if (Math.Abs(val) > Math.Abs(cRightY)) cRightY = val;
						}
					}
				}
				// Remember the stick input for the next frame calculations
				lastAxisValue[GamepadAxis.LeftX] = cLeftX;
				lastAxisValue[GamepadAxis.LeftY] = cLeftY;
				lastAxisValue[GamepadAxis.RightX] = cRightX;
				lastAxisValue[GamepadAxis.RightY] = cRightY;
				
			}

			// Mode logic stays paused for the whole transition, including the pause between fades.
			if (mode != null && !Transitioning) {
				mode.Update();
			}
			// Coroutines resume on every frame after loading, even during transitions.
			Core.Coroutines.ResumeAll();
		}

		public override void Render(TimeSpan gameTime, TimeSpan elapsed) {

			GraphicsDevice.Clear(Color.Black);
			
			// Before loading finishes, only the base renders over the black clear.
			if (!loaded || mode == null) {
				base.Render(gameTime, elapsed);
				return;
			}

			// After the reset, the first switch leaves LastTarget null for this frame.
			Core.ResetRenderTargets();

			// Render into rendertarget
			using (RenderTargetState state = GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets(), true)) {
				mode.Render(batch);
			}
			
			RenderTarget target = Core.CurrentTarget;
			// The scale is the smaller whole multiple that fits both window dimensions. Example: a
			// 1280x720 window gives 720/240 = 3 and 1280/256 = 5, so the scale is 3, drawing
			// 768x720 offset 256 from the left. A window smaller than the target gives a scale of
			// 0.
			int ws = GraphicsDevice.Viewport.Height / target.Height;
			int hs = GraphicsDevice.Viewport.Width / target.Width;
			int ss = Math.Min(ws, hs);
			Rectangle screenRect = new Rectangle(
				(GraphicsDevice.Viewport.Width - target.Width * ss) / 2,
				(GraphicsDevice.Viewport.Height - target.Height * ss) / 2,
				target.Width * ss,
				target.Height * ss
			);

			// Point filtering keeps the scaled pixels sharp.
			batch.Begin(BatchSortMode.Deferred, TextureFilter.Point, TextureWrap.Clamp);
			// Final brightness is the mode's own alpha times the transition alpha.
			batch.Draw(target, screenRect, Color.White * (double)mode.Alpha * screenAlpha);
			batch.End();
			

			base.Render(gameTime, elapsed);
		}

		public override void Exit() {
			Console.WriteLine("Exiting");
			// The render targets and the batch are released before base.Exit runs.
			Core.DisposeRenderTargets();
			batch.Dispose();
			SpeedrunHelper.Free();
			base.Exit();
		}

		public override void Init() {
			Console.WriteLine("Initializing container");
			base.Init();
		}

		public bool Transitioning {
			get {
				// False before any transition has been created and after the sequence completes.
				return transition != null && transition.State != TweenState.Completed;
			}
		}

		public void TryOpenUrl(string url, InputDevice device) {
			Platform.OpenUrl(url, false);
		}
	}
}
