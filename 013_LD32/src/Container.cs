/*
 * Runs the game's outer loop. LoadContent creates the sprite batch, the fonts and two audio
 * managers, then requests textures, music, sounds, blob tables, localization and maps. Update
 * checks the loaders' completion flags each frame, and on the first frame where every one reports
 * done it creates and starts the Game exactly once. Until then Update and Render skip the game, so
 * the screen is only cleared to black. The localization callback LoadMaps registers one map per
 * numbered story key, and the language hook swaps the active font.
 */
using System;
using Brivizo;
using Brivizo.Audio;
using Brivizo.Graphics;
using Brivizo.Input;
using Brivizo.Localization;
using Brivizo.Serialization;
using Brivizo.Text;

namespace LD32
{
    public class Container : GameContainer
    {
        [Localizable(false)]
        public static string WindowTitle = "Ultra Hat Dimension";
        
        /// <summary>
        /// Set on the first frame where all loading is finished; it keeps StartGame from running a
        /// second time.
        /// </summary>
        private bool preloaded;
        private SpriteBatch batch;
        private Game game;
        /// <summary>
        /// spriteFont is the font currently in use, and it always points at either defaultFont or
        /// jpFont, depending on the last language applied.
        /// </summary>
        private SpriteFont spriteFont, defaultFont, jpFont;
        private AudioManager musicManager;
        private AudioManager sfxManager;
        
        /// <summary>
        /// Returns whichever font the last language switch selected, so a caller that keeps the
        /// value will not see later switches.
        /// </summary>
        public SpriteFont Font
        {
            get { return spriteFont; }
        }
        
        public AudioManager Music
        {
            get { return musicManager; }
        }
        
        public AudioManager SFX
        {
            get { return sfxManager; }
        }
        
        public Container(string anchor, int width, int height)
            : base(anchor, width, height)
        {
            Title = WindowTitle;
            VSync = true;
        }
        
        public override void BindKeys()
        {
            base.BindKeys();
        }
        
        public override void LoadContent()
        {
            base.LoadContent();

            // The default font manager is installed before the LoadFont calls further down.
            GraphicsDevice.DefaultFontManager = new SpriteFontManager(GraphicsDevice, 2048, 2048) { StrokeWidth = 0.8 };
            batch = new SpriteBatch(GraphicsDevice);

            AudioContext.MasterVolume = 0.5;

            musicManager = new AudioManager(AudioContext);
            musicManager.Volume = 0.25;
            // The video master volume is copied from the music volume, so video sound plays at the
            // music level of 0.25.
            VideoContext.MasterVolume = musicManager.Volume;
            
            sfxManager = new AudioManager(AudioContext);
            sfxManager.Volume = 0.7;
            
            Console.WriteLine("Preloading content...");
            
            // Nearly all textures are requested with the flags (true, false, true). title.jpg and
            // logo.png are the only ones loaded with a different flag pattern.
            Content.LoadTexture("tile.png", true, false, true);
            Content.LoadTexture("player.png", true, false, true);
            Content.LoadTexture("player_0.png", true, false, true);
            Content.LoadTexture("player_1.png", true, false, true);
            Content.LoadTexture("player_2.png", true, false, true);
            Content.LoadTexture("player_3.png", true, false, true);
            Content.LoadTexture("key.png", true, false, true);
            Content.LoadTexture("door.png", true, false, true);
            Content.LoadTexture("hats.png", true, false, true);
            Content.LoadTexture("guest.png", true, false, true);
            Content.LoadTexture("punch.png", true, false, true);
            Content.LoadTexture("switches.png", true, false, true);
            Content.LoadTexture("ko_stars.png", true, false, true);
            Content.LoadTexture("ko_count.png", true, false, true);
            Content.LoadTexture("explosion.png", true, false, true);
            Content.LoadTexture("diagram.png", true, false, true);
            Content.LoadTexture("diagram_icons.png", true, false, true);
            Content.LoadTexture("diagram_button.png", true, false, true);
            Content.LoadTexture("key_hud.png", true, false, true);
            Content.LoadTexture("bgtiles01.png", true, false, true);
            Content.LoadTexture("bgtiles02.png", true, false, true);
            Content.LoadTexture("bgtiles03.png", true, false, true);
            Content.LoadTexture("bgtiles04.png", true, false, true);
            Content.LoadTexture("bgtiles05.png", true, false, true);
            Content.LoadTexture("fab.png", true, false, true);
            Content.LoadTexture("title.jpg", false, true, true);
            Content.LoadTexture("logo.png", true, true, true);
            Content.LoadTexture("colorwavea.png", true, false, true);
            Content.LoadTexture("colorwave0.png", true, false, true);
            Content.LoadTexture("colorwave1.png", true, false, true);
            Content.LoadTexture("colorwave2.png", true, false, true);
            Content.LoadTexture("colorwave3.png", true, false, true);
            Content.LoadTexture("colorwave4.png", true, false, true);
            Content.LoadTexture("colorwave5.png", true, false, true);
            Content.LoadTexture("jailedfab.png", true, false, true);
            Content.LoadTexture("guard.png", true, false, true);
            Content.LoadTexture("royalty.png", true, false, true);
            Content.LoadTexture("mystery.png", true, false, true);
            Content.Load<PackedAnimationAtlas>("cursor");
            // Starts reading the two blob tables; Update waits for Blobs.Loaded before starting
            // the game.
            Editing.Blobs.Load(Content);

            Content.LoadTexture("backdrop.png", true, false, true);
            
            // The default font is both the starting font and the one ApplyLanguage returns to for
            // every language other than Japanese.
            spriteFont = defaultFont = Content.LoadFont("GOHAN___.TTF");
            jpFont = Content.LoadFont("JKG-M_3.ttf");

            // Each music track is attached to musicManager and each sound below to sfxManager, so
            // every group sits under the manager whose volume was set above.
            Content.LoadMusic("stage1", musicManager);
            Content.LoadMusic("stage2", musicManager);
            Content.LoadMusic("stage3", musicManager);
            Content.LoadMusic("stage4", musicManager);
            Content.LoadMusic("boss", musicManager);
            Content.LoadMusic("gameend", musicManager);
            Content.LoadMusic("victory", musicManager);
            Content.LoadMusic("intro", musicManager);
            Content.LoadMusic("interlude", musicManager);

            Content.LoadSound("pow", sfxManager);
            Content.LoadSound("hat2", sfxManager);
            Content.LoadSound("hat3", sfxManager);
            Content.LoadSound("kagi1", sfxManager);
            Content.LoadSound("kagi4", sfxManager);
            Content.LoadSound("moveplz2", sfxManager);
            Content.LoadSound("reset1", sfxManager);
            Content.LoadSound("hintopen", sfxManager);
            Content.LoadSound("hintclose", sfxManager);
            Content.LoadSound("switch", sfxManager);
            Content.LoadSound("blastoff", sfxManager);
            Content.LoadSound("boom", sfxManager);
            Content.LoadSound("colorfall", sfxManager);
            Content.LoadSound("deflate", sfxManager);
            Content.LoadSound("inflate", sfxManager);
            Content.LoadSound("zing", sfxManager);
            
            // The handler is subscribed before Init, so a language applied while Init runs still
            // reaches ApplyLanguage.
            Localization.OnApplyLanguage += ApplyLanguage;
            
            // LoadMaps is the callback that receives the loaded story file and registers the story
            // maps from it.
            Localization.Init(Content, LoadMaps);
            
			// Command line arguments
			if (Program.MapArgument != null)
			{
				// A map path from the command line is registered under the name "_cmdline".
				try
				{
					Maps.AddMap("_cmdline", Program.MapArgument);
				}
				catch (Exception ex)
				{
					Console.WriteLine("Could not load command line map: " + ex.Message);
					// If the map cannot be added, the argument is cleared to null, so it reads as
					// if no map argument had been given.
					Program.MapArgument = null;
				}
			}
            
			// The tile definitions are loaded before the fixed maps are added. The credit maps
			// c1–c9, "jail" and "1-0" are registered by hard-coded names, while the story maps are
			// added in LoadMaps.
			Maps.LoadDefaultTileDefs("Content" + Platform.PathSeparator + "tiledefs.json");
            Maps.AddMap("c1", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c1.json");
            Maps.AddMap("c2", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c2.json");
            Maps.AddMap("c3", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c3.json");
            Maps.AddMap("c4", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c4.json");
            Maps.AddMap("c5", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c5.json");
            Maps.AddMap("c6", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c6.json");
            Maps.AddMap("c7", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c7.json");
            Maps.AddMap("c8", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c8.json");
            Maps.AddMap("c9", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "c9.json");
            Maps.AddMap("jail", "Content" + Platform.PathSeparator + "creditmaps" + Platform.PathSeparator + "jail.json");
            Maps.AddMap("1-0", "Content" + Platform.PathSeparator + "1-0.json");
        }
        
        void ApplyLanguage(GameLanguage lang)
        {
            // The check compares the language's display name. Any other name, including an unknown
            // one, falls back to the default font.
            if (lang.Name == "日本語")
                spriteFont = jpFont;
            else
                spriteFont = defaultFont;
        }
        
        /// <summary>
        /// The file result is cast to a text file and its contents are parsed into Story. Each
        /// story key whose first character is a digit is then registered as a map under Content.
        /// For example, the key "2-3" maps to Content/2-3.json, while a key such as "intro" is
        /// skipped.
        /// </summary>
        public void LoadMaps(FileResult fileRes)
        {
            Story.Parse(((FileResult<TextFile>)fileRes).Value.Contents);
            
            foreach (string storyKey in Story.Text.Keys)
            {
                if (storyKey[0].IsDigit())
                {
                    Maps.AddMap(storyKey, "Content" + Platform.PathSeparator + storyKey + ".json");
                }
            }
        }
        
        /// <summary>
        /// Animations are initialized before the Game is constructed, and the same frame time is
        /// passed to game.Start.
        /// </summary>
        private void StartGame(TimeSpan gameTime)
        {
            Animations.Initialize(Content);
            game = new Game(this);
            game.Start(gameTime);
        }

        public override void Update(TimeSpan gameTime, TimeSpan elapsed)
        {
            // All five conditions must hold on the same frame. The Game is created on the first
            // such frame, and preloaded keeps it from being created again.
            if ((!preloaded && !Content.LoadingContent && !Maps.Loading && Localization.Loaded && Editing.Blobs.Loaded))
            {
                Console.WriteLine("Content preloaded");
                preloaded = true;
                StartGame(gameTime);
            }
            
            // game stays null during preloading, but base.Update still runs on every frame.
            if (game != null)
            {
                game.Update(gameTime, elapsed);
            }
            
            base.Update(gameTime, elapsed);
        }

        public override void Render(TimeSpan gameTime, TimeSpan elapsed)
        {
            // The screen is cleared every frame, which is all that shows before the game exists.
            GraphicsDevice.Clear(Color.Black);

            if (game != null)
            {
                game.Render(batch, gameTime, elapsed);
            }
            
            base.Render(gameTime, elapsed);
        }

        public override void Exit()
        {
            // The game stays null until preloading is done.
            if (game != null)
                game.Exit();

            // The batch and the music manager are created in LoadContent and disposed here before
            // the base shutdown runs.
            batch.Dispose();
            
            musicManager.Dispose();
            
            base.Exit();
        }
    }
}
