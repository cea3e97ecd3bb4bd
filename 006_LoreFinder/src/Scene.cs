/*
 * Base scene that keeps its own clock scaled by TimeScalar, drives its tweens from that clock,
 * runs entry and exit transitions, and disposes along the NextScene chain. Start must run before
 * Update, because Update measures each delta from the time that Start records. Subclasses override
 * the render, input and DisposeScene hooks.
 */
using System;
using Brivizo;
using Brivizo.Tweening;
using LoreFinder.Gui;
using LoreFinder.Transitions;
using LoreFinderInterface;

namespace LoreFinder
{
	public class Scene : IDisposable
	{
		/// <summary>
		/// Scene has started
		/// </summary>
		private bool started;

		private Container container;
		private TweenManager tweens;
		private TimeSpan startTime;
		private Texture rgbTable;
		private double timeScalar;

		private TimeSpan lastTime;
		private TimeSpan sceneTime;

		public Color VignetteColor = Color.Black;

		public SceneTransition TransitionIn;
		public SceneTransition TransitionOut;
		public SceneTransition Transition;
		public Scene NextScene;

		/// <summary>
		/// Player has control
		/// </summary>
		private bool playerControl;

		/// <summary>
		/// Shows Vignette
		/// </summary>
		private bool vignette;

		/// <summary>
		/// Scene has ended
		/// </summary>
		public bool Ended;

		public Scene(Container container)
		{
			// Scenes begin with the vignette shown and time at normal speed.
			Vignette = true;
			this.container = container;
			tweens = new TweenManager();
			TimeScalar = 1;
		}

		public virtual void Update()
		{
			container.Gui.Update();
			// Only the scaled delta is added; with TimeScalar 0.5 a 20 ms frame advances scene
			// time by 10 ms, and 0 freezes the scene time.
			var delta = Time.Game - lastTime;
			lastTime = Time.Game;
			sceneTime += delta.Multiply(timeScalar);

			// The tweens use scene time, so they slow or pause along with TimeScalar.
			tweens.Update(SceneTime);
		}

		public virtual void Render()
		{
		}

		public virtual void StartTransitionIn()
		{
			// The Done and Started checks keep a transition from restarting or gaining a second
			// finish handler.
			if (TransitionIn != null && !TransitionIn.Done && !TransitionIn.Started)
			{
				// When the transition finishes, the handler clears Transition, so a null value
				// means no transition is running.
				TransitionIn.OnFinish += () => Transition = null;
				TransitionIn.Start();
				Transition = TransitionIn;
			}
		}

		public virtual void StartTransitionOut()
		{
			if (TransitionOut != null && !TransitionOut.Done && !TransitionOut.Started)
			{
				TransitionOut.OnFinish += () => Transition = null;
				TransitionOut.Start();
				Transition = TransitionOut;
			}
		}

		public virtual void Start()
		{
			Started = true;
			PlayerControl = true;
			// Setting lastTime here keeps the first Update delta from spanning all game time
			// before the start.
			startTime = Time.Game;
			lastTime = startTime;
		}

		public virtual void End()
		{
			Ended = true;
		}

		public void Dispose()
		{
			Dispose(false);
		}

		private bool isDisposed;

		public void Dispose(bool disposeNext)
		{
			// Repeat calls do nothing, because the flag is only set after DisposeScene has run.
			if (IsDisposed)
				return;
			
			// The parameterless Dispose passes false, so only Dispose(true) walks the whole
			// NextScene chain.
			if (NextScene != null && disposeNext)
			{
				NextScene.Dispose(disposeNext);
			}

			DisposeScene();
			isDisposed = true;
		}

		protected virtual void DisposeScene()
		{
		}

		/// <summary>
		/// The input hooks do nothing by default; scenes override the ones they handle.
		/// </summary>
		public virtual void Accept(InputEvent e)
		{
		}

		public virtual void Cancel(InputEvent e)
		{
		}

		public virtual void Move(InputEvent e, MapDirection dir, bool running)
		{
		}

		public virtual void Jump(InputEvent e, bool jump)
		{
		}

		public virtual void Shoot(InputEvent e, bool isKeyDown)
		{
		}
		
		public virtual void Cast(InputEvent e, bool isKeyDown)
		{
		}

		#region Properties

		public bool PlayerControl
		{
			get => playerControl;
			set => playerControl = value;
		}

		public TimeSpan SceneTime
		{
			get { return sceneTime; }
			set { sceneTime = value; }
		}

		public bool Started
		{
			get => started;
			protected set => started = value;
		}

		/// <summary>
		/// This and the Gui and Content properties read straight through to the container.
		/// </summary>
		public GraphicsDevice GraphicsDevice
		{
			get { return container.GraphicsDevice; }
		}

		public virtual Texture RgbTable
		{
			get { return rgbTable; }
			set { rgbTable = value; }
		}

		public TweenManager Tweens
		{
			get { return tweens; }
		}

		public GuiInterface Gui
		{
			get { return container.Gui; }
		}

		public ContentManager Content
		{
			get { return container.Content; }
		}

		public double TimeScalar
		{
			get { return timeScalar; }
			set { timeScalar = value; }
		}

		public Container Container
		{
			get { return container; }
		}

		public bool Vignette
		{
			get => vignette;
			set => vignette = value;
		}

		public bool IsDisposed
		{
			get { return isDisposed; }
			set { isDisposed = value; }
		}

		#endregion

	}
}
