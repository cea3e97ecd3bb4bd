/*
 * Runs the game window by wiring input to the active scene, loading shared content and driving a
 * per-frame update and post-processed render. LoadContent fills the static Core hub, builds the
 * ping-pong render targets, effects, fonts and gui, and Update waits until content has finished
 * loading before creating the GameScene. Update then starts the scene, through its transition in
 * if it has one, and runs either the scene or the gui. Render draws the scene into one render
 * target and passes the image through copy, vignette and colour-correction steps before the gui, a
 * transition or the final blit to the screen.
 */
using Brivizo;
using LoreFinder.Gui;
using LoreFinderInterface;
using System;

namespace LoreFinder
{
    public class Container : GameContainer
    {
        /// <summary>
        /// One batch serves every full-screen pass and is disposed in Exit.
        /// </summary>
        SpriteBatch batch;
        GuiInterface gui;

        /// <summary>
        /// Colour correction runs only while this flag is set and the effect has finished loading.
        /// </summary>
        bool colorCorrect = true;
        Effect colorCorrection;
        /// <summary>
        /// Global lookup table, applied after any per-scene table on every rendered frame.
        /// </summary>
        Texture rgbTable;

        /// <summary>
        /// Vignette settings are pushed into the effect each frame, so changing these fields takes
        /// effect on the next Render.
        /// </summary>
        bool vignette = true;
        Effect vignetteEffect;
        float vignetteIntensity = 0.5f;
        float vignetteOuterRadius = 0.75f;
        float vignetteInnerRadius = 0.33f;

        /// <summary>
        /// Stays false until background content loading ends; Update and Render do almost nothing
        /// before that.
        /// </summary>
        bool loaded;

        /// <summary>
        /// Null until loading finishes; every input handler checks for null before touching it.
        /// </summary>
        Scene scene;

        public Container(string anchor, int width, int height)
            : base(anchor, width, height)
        {
            VSync = true;
            Title = "Lore Finder (Ludum Dare 40)";
        }
        
        /// <summary>
        /// A press of Space reaches several handlers at once: it is bound to Accept, Jump and
        /// Shoot, so one press can confirm, jump and fire.
        /// </summary>
        public override void BindKeys()
        {
            base.BindKeys();

            Input.Bind(Key.Enter, InputType.Press, Accept, BindFunction.Accept);
            Input.Bind(Key.Space, InputType.Press, Accept, BindFunction.Accept);

            Input.Bind(Key.BackSpace, InputType.Press, Cancel, BindFunction.Cancel);
            Input.Bind(Key.Escape, InputType.Press, Cancel, BindFunction.Cancel);

            Input.Bind(Key.Space, InputType.Press, (e) => Jump(e, true));
            Input.Bind(Key.Space, InputType.Release, (e) => Jump(e, false));

            Input.Bind(Key.W, InputType.Press, (e) => Jump(e, true));
            Input.Bind(Key.W, InputType.Release, (e) => Jump(e, false));

            Input.Bind(Key.Up, InputType.Press, (e) => Jump(e, true));
            Input.Bind(Key.Up, InputType.Release, (e) => Jump(e, false));

            Input.Bind(Key.Keypad2, InputType.Press, (e) => Jump(e, true));
            Input.Bind(Key.Keypad2, InputType.Release, (e) => Jump(e, false));

            // Movement binds to Down, which calls the handler on each update while the key is
            // held.
            Input.Bind(Key.A, InputType.Down, (e) => Move(e, MapDirection.Left), BindFunction.Left);
            Input.Bind(Key.S, InputType.Down, (e) => Move(e, MapDirection.Down), BindFunction.Down);
            Input.Bind(Key.D, InputType.Down, (e) => Move(e, MapDirection.Right), BindFunction.Right);

            Input.Bind(Key.Left, InputType.Down, (e) => Move(e, MapDirection.Left), BindFunction.Left);
            Input.Bind(Key.Down, InputType.Down, (e) => Move(e, MapDirection.Down), BindFunction.Down);
            Input.Bind(Key.Right, InputType.Down, (e) => Move(e, MapDirection.Right), BindFunction.Right);

            Input.Bind(Key.Keypad4, InputType.Down, (e) => Move(e, MapDirection.Left), BindFunction.Left);
            Input.Bind(Key.Keypad8, InputType.Down, (e) => Move(e, MapDirection.Down), BindFunction.Down);
            Input.Bind(Key.Keypad6, InputType.Down, (e) => Move(e, MapDirection.Right), BindFunction.Right);

            // The Press binding passes true on the first frame of a press and the Down binding
            // passes false while the key stays held, so the scene can tell a fresh press from a
            // held key.
            Input.Bind(Key.Shift, InputType.Press, (e) => Cast(e, true));
            Input.Bind(Key.Shift, InputType.Down, (e) => Cast(e, false));
            Input.Bind(Key.Space, InputType.Press, (e) => Shoot(e, true));
            Input.Bind(Key.Space, InputType.Down, (e) => Shoot(e, false));
        }

        private void Move(InputEvent e, MapDirection dir, bool running = false)
        {
            // Input only reaches the scene once it has started and grants player control, so keys
            // pressed during loading or a transition are dropped.
            if (scene != null && scene.Started && scene.PlayerControl)
                scene.Move(e, dir, false);
        }

        private void Jump(InputEvent e, bool jump)
        {
            if (scene != null && scene.Started && scene.PlayerControl)
                scene.Jump(e, jump);
        }

        private void Shoot(InputEvent e, bool isKeyDown)
        {
            if (scene != null && scene.Started && scene.PlayerControl)
                scene.Shoot(e, isKeyDown);
        }

        private void Cast(InputEvent e, bool isKeyDown)
        {
            if (scene != null && scene.Started && scene.PlayerControl)
                scene.Cast(e, isKeyDown);
        }

        private void Accept(InputEvent e)
        {
            if (scene == null)
            {

            }
            else if (scene != null && scene.Started && scene.PlayerControl)
            {
                scene.Accept(e);
            }
        }

        private void Cancel(InputEvent e)
        {
            if (scene != null && scene.Started && scene.PlayerControl)
            {
                scene.Cancel(e);
            }
        }

        /// <summary>
        /// Core is filled in before the effects, fonts, assets and gui are created.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            
            Audio.Init(AudioContext);

            Core.GraphicsDevice = GraphicsDevice;
            Core.Container = this;
            Core.Content = Content;
            // Makes the two ping-pong targets and the LastFrame target at window size, which
            // Render needs before its first pass.
            Core.CreateFullscreenTargets(Width, Height);

            colorCorrection = Content.Load<Effect>("colorcorrection.json");
            vignetteEffect = Content.Load<Effect>("vignette.json");

            rgbTable = Content.LoadTexture("rgbtable16_identity.png", true, false, true);

            GraphicsDevice.DefaultFontManager = new SpriteFontManager(GraphicsDevice, 2048, 2048);

            batch = new SpriteBatch(GraphicsDevice);

            // Four faces of the Cabin family at scale 0.5 are grouped so text can switch between
            // medium, bold, italic and bold italic; the group becomes the default font and is
            // registered under the name "Cabin".
            var mFont = new Brivizo.Gui.MultiFont(GraphicsDevice.DefaultFontManager,
                new Brivizo.Gui.FontCollection(
                    Content.LoadFont("Cabin-Medium-TTF.ttf", null, 0.5f),
                    Content.LoadFont("Cabin-Bold-TTF.ttf", null, 0.5f),
                    Content.LoadFont("Cabin-MediumItalic-TTF.ttf", null, 0.5f),
                    Content.LoadFont("Cabin-BoldItalic-TTF.ttf", null, 0.5f)
                )
            );

            Content.DefaultFont = mFont;
            Content.RegisterFont(mFont, "Cabin");

            Assets.Init(Content, AudioContext);

            gui = new GuiInterface(new GameContext(this));
        }

        /// <summary>
        /// While content is loading this returns early, so Time and tweens do not advance until the
        /// scene exists.
        /// </summary>
        public override void Update(TimeSpan gameTime, TimeSpan elapsed)
        {
            base.Update(gameTime, elapsed);

            if (!loaded)
            {
                if (!Content.LoadingContent)
                {
                    loaded = true;
                    scene = new GameScene(this);
                }
                else
                    return;
            }

            Time.Update(gameTime, gameTime, elapsed, elapsed);
            Brivizo.Tweening.Tween.Update(gameTime, gameTime);

            // The transition in is started only once; later frames wait for it to finish, then
            // call Start. A scene with no transition in starts at once.
            if (scene != null && !scene.Started && !Content.LoadingContent)
            {
                if (scene.TransitionIn != null && !scene.TransitionIn.Done && !scene.TransitionIn.Started)
                    scene.StartTransitionIn();
                else if (scene.TransitionIn == null || scene.TransitionIn.Done)
                {
                    scene.Start();
                }
            }

            // The gui is updated only while no started scene exists, so it does not run alongside
            // the scene.
            if (scene != null && scene.Started)
                scene.Update();
            else
                gui.Update();
        }
        
        /// <summary>
        /// Decides whether the scene draws this frame, which also turns the vignette and the scene
        /// lookup table on or off.
        /// </summary>
        bool RenderScene(Scene scene)
        {
            if (scene == null)
                return false;

            // Before Start the scene draws only after its transition in has begun; after Start it
            // draws until it ends, and after that only while a transition out has started.
            if (!scene.Started)
                return scene.TransitionIn != null && scene.TransitionIn.Started;
            else
                return !scene.Ended || (scene.TransitionOut != null && scene.TransitionOut.Started);
        }

        /// <summary>
        /// Each pass binds a fresh target with SwitchRenderTargets and draws Core.LastTarget, the
        /// previous pass's output, into it, so the passes chain. For example, scene into target A,
        /// A copied into LastFrame, LastFrame through the vignette into the next pooled target,
        /// then colour correction into the next.
        /// </summary>
        public override void Render(TimeSpan gameTime, TimeSpan elapsed)
        {
            // Until loading ends only a black screen is shown.
            if (!loaded)
            {
                GraphicsDevice.Clear(Color.Black);
                base.Render(gameTime, elapsed);
                return;
            }
            // Clearing current and last at the start of the frame keeps the chain from reading a
            // target bound in the previous frame.
            Core.ResetRenderTargets();

            GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets());

            bool render = RenderScene(scene);

            if (render)
                scene.Render();
            else
                GraphicsDevice.Clear(Core.ClearColor);

            // Unless LastFrameUpdated has been set during scene.Render, the scene image is copied
            // into LastFrame; binding that explicit target makes it the input of the next pass.
            if (!Core.LastFrameUpdated)
            {
                GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets(Core.LastFrame));
                batch.Begin(sortMode: BatchSortMode.Deferred, samplerState: TextureFilter.Linear);
                batch.Draw(Core.LastTarget, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height));
                batch.End();
            }

            // The vignette is skipped on frames with no scene drawn, leaving the plain clear
            // colour untouched.
            if (vignette && vignetteEffect.Loaded && render)
            {
                vignetteEffect["vignetteIntensity"].SetValue(vignetteIntensity);
                vignetteEffect["vignetteOuterRadius"].SetValue(vignetteOuterRadius);
                vignetteEffect["vignetteInnerRadius"].SetValue(vignetteInnerRadius);
                // The scene is never null here because render is true only for a non-null scene.
                vignetteEffect["vignetteColor"].SetValue((scene != null ? scene.VignetteColor : Color.Black).ToVector3());
                
                GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets());
                batch.Begin(sortMode: BatchSortMode.Deferred, samplerState: TextureFilter.Linear,
                    effect: vignetteEffect);
                batch.Draw(Core.LastTarget, new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height));
                batch.End();
            }

            // The scene's own table runs first and the global table second, each as a separate
            // pass over the previous result.
            if (colorCorrect && colorCorrection.Loaded)
            {
                if (render && scene.RgbTable != null && scene.RgbTable.Loaded)
                    ColorCorrect(scene.RgbTable);

                if (rgbTable != null && rgbTable.Loaded)
                    ColorCorrect(rgbTable);
            }

            // This target receives the gui pass, which is drawn over Core.LastTarget.
            GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets());

            // The gui is drawn only for a GameScene that is neither paused nor ended.
            if (scene is GameScene && !((GameScene)scene).Paused && !scene.Ended)
                gui.Render(Core.LastTarget);

            // An active transition takes over the last step and does its own drawing with the
            // shared batch.
            if (render && scene.Transition != null && scene.Transition.Started && !scene.Transition.Done)
            {
                scene.Transition.Render(batch);
            }
            else
            {
                // The return value is unused; the switch is what moves the target bound for the
                // gui pass into LastTarget so it can be blitted to the back buffer.
                Core.SwitchRenderTargets();
                GraphicsDevice.SetRenderTarget(null);
                GraphicsDevice.Clear();
                batch.Begin(sortMode: BatchSortMode.Deferred, samplerState: TextureFilter.Linear);
                batch.Draw(Core.LastTarget,
                  new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height));
                batch.End();
            }

            base.Render(gameTime, elapsed);
        }

        /// <summary>
        /// Runs one pass of the lookup-table effect over the previous output into the next target.
        /// </summary>
        void ColorCorrect(Texture lut)
        {
            GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets());
            colorCorrection.SetSampler(1, lut, "rgbTable", wrap: TextureWrap.Repeat);
            // The effect receives the table's height as its size parameter.
            colorCorrection["size"].SetValue((float) lut.Height);
            // The batch program is set to "default" for this pass only and put back to null
            // afterwards so later batches keep their usual program.
            batch.CurrentProgram = "default";
            batch.Begin(sortMode: BatchSortMode.Deferred, samplerState: TextureFilter.Linear,
                effect: colorCorrection);
            batch.Draw(Core.LastTarget,
                new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height));
            batch.End();
            batch.CurrentProgram = null;
        }

        /// <summary>
        /// Releases the render targets, scene, assets, batch and gui in that order, and only then
        /// runs the base exit.
        /// </summary>
        public override void Exit()
        {
            Core.DisposeFullscreenTargets();
            
            if (scene != null)
                scene.Dispose(true);

            Assets.Exit();

            batch.Dispose();

            gui.Dispose();

            base.Exit();
        }

        /// <summary>
        /// Read-only access to the gui created in LoadContent; it is null before LoadContent runs.
        /// </summary>
        public GuiInterface Gui
        {
            get
            {
                return gui;
            }
        }
    }
}
