using Brivizo;
using Brivizo.Tweening;
using System;
using System.Runtime.CompilerServices;

namespace LD32
{
    [DefaultMemberReflectability(MemberReflectability.PublicAndProtected)]
    public class Scene : IDisposable, ITweenableColor
    {
        protected TimeSpan startTime;
        public bool DisableInput { get; set; }

        Game game;
        protected int ap;
        /// <summary>
        /// Subclasses can set this to choose how the scene's textures are sampled.
        /// </summary>
        TextureFilter filter = TextureFilter.Anisotropic;
        bool nextScene;
        ContentManager content;

        /// <summary>
        /// The scale is kept in ap so subclasses can read it directly; Scale exposes it read-only.
        /// </summary>
        public Scene(Game game, int scale = 1)
        {
            this.game = game;
            this.ap = scale;
            this.SceneColor = Color.White;
        }

        /// <summary>
        /// Called at the beginning of the scene. 
        /// Preload & create resources here. They are disposed at the end.
        /// </summary>
        public virtual void Start(TimeSpan time)
        {
            // Subclasses that override Start should call this so startTime holds the scene's
            // start.
            startTime = time;
        }

        /// <summary>
        /// Called in-between frames to update the game logic.
        /// </summary>
        public virtual void Update(TimeSpan time)
        {

        }

        /// <summary>
        /// Called when the game wants to render a frame.
        /// A frame must be drawn completely to the viewport.
        /// </summary>
        public virtual void Render(SpriteBatch batch, TimeSpan time)
        {

        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        public Game Game { get { return game; } }

        /// <summary>
        /// Gets or sets the content manager associated with this scene/layer.
        /// May return the game's content manager.
        /// </summary>
        public ContentManager Content
        {
            // With no scene-specific content manager set, loads go through the game's shared one,
            // so setting null falls back to it.
            get { return content ?? game.Content; }
            set { content = value; }
        }

        /// <summary>
        /// Gets the reference to the graphics device associated with the window/viewport.
        /// Should only be used for introspection, rendering should be done in Render(...).
        /// If you create/delete resources here, you'll have a bad time, trust me.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return game.GraphicsDevice; }
        }

        public int Scale { get { return ap; } }

        public TextureFilter Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// Make it so the current scene gets disposed and the next scene is started.
        /// </summary>
        public bool NextScene
        {
            get { return nextScene; }
            // Setting this only raises the flag; the scene switch itself happens wherever the flag
            // is read.
            set { nextScene = value; }
        }

        public SpriteFont Font
        {
            get { return this.Game.Font; }
        }

        /// <summary>
        /// Releases the allocated resources.
        /// May be called multiple times.
        /// Don't reference this instance anywhere.
        /// Release any listeners, event handlers, etc.
        /// </summary>
        public virtual void Dispose()
        {

        }

        public HdrColor SceneColor
        {
            get;
            set;
        }
        /// <summary>
        /// Explicit implementation lets colour tweens drive SceneColor without exposing a second
        /// public Color member.
        /// </summary>
        HdrColor ITweenableColor.Color
        {
            get
            {
                return SceneColor;
            }

            set
            {
                SceneColor = value;
            }
        }
    }
}
