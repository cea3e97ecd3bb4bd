/*
 * Represents a short-lived animated sprite whose position, color, rotation, scale and opacity sit
 * in an immutable State struct that the tween properties replace on each write. Each frame, Update
 * advances the Animator by game time and then runs any OnUpdate handlers. Render turns the
 * map-unit position into pixels and adds one sprite draw to Core.MainBucket. The particle removes
 * itself from Core.Particles when its animation ends, so it lives only as long as the animator
 * runs.
 */
using System.Runtime.CompilerServices;
using Brivizo;
using Brivizo.Tweening;
using LoreFinder.Maps;
using LoreFinderInterface;

namespace LoreFinder.Graphics
{
    public class Particle : ITweenablePosition, ITweenableXY, ITweenableColor, ITweenableOpacity, ITweenableRotation, ITweenableScale, ITweenableScaleXY
    {
        /// <summary>
        /// Immutable snapshot of a particle's tweenable values; every setter builds a whole new
        /// State instead of changing a field, so copies held elsewhere (such as LastState) never
        /// change with it.
        /// </summary>
        public struct State : System.ICloneable
        {
            [PreserveName]
            readonly Vector2 position;

            [PreserveName]
            readonly HdrColor color;

            [PreserveName]
            readonly float rotation;

            [PreserveName]
            readonly Vector2 scale;

            [PreserveName]
            readonly double opacity;

            public State(Vector2 position, HdrColor color, float rotation, Vector2 scale, double opacity)
            {
                this.position = position;
                this.color = color;
                this.rotation = rotation;
                this.scale = scale;
                this.opacity = opacity;
            }

            public State Clone()
            {
                return new State(position, color, rotation, scale, opacity);
            }

            object System.ICloneable.Clone()
            {
                return Clone();
            }

            public Vector2 Position
            {
                [InlineCode("{this}.position")]
                get { return position; }
                // The inline template clones the value before writing the field, which gives the
                // same copy-on-write result as the C# setter that rebuilds the struct.
                [InlineCode("{this} = {this}.clone(); {this}.position = {value}")]
                set { this = new State(value, color, rotation, scale, opacity); }
            }

            public HdrColor Color
            {
                [InlineCode("{this}.color")]
                get { return color; }
                [InlineCode("{this} = {this}.clone(); {this}.color = {value}")]
                set { this = new State(position, value, rotation, scale, opacity); }
            }

            public float Rotation
            {
                [InlineCode("{this}.rotation")]
                get { return rotation; }
                [InlineCode("{this} = {this}.clone(); {this}.rotation = {value}")]
                set { this = new State(position, color, value, scale, opacity); }
            }

            public Vector2 Scale
            {
                [InlineCode("{this}.scale")]
                get { return scale; }
                [InlineCode("{this} = {this}.clone(); {this}.scale = {value}")]
                set { this = new State(position, color, rotation, value, opacity); }
            }

            public double Opacity
            {
                [InlineCode("{this}.opacity")]
                get { return opacity; }
                [InlineCode("{this} = {this}.clone(); {this}.opacity = {value}")]
                set { this = new State(position, color, rotation, scale, value); }
            }
        }

        public Animator Animator;
        public bool Mirrored;
        public bool Flipped;
        public int Depth;

        public Vector2 Origin;

        public State CurrentState;
        public State LastState;

        public delegate void UpdateDelegate(Particle particle, System.TimeSpan elapsed);
        public event UpdateDelegate OnUpdate;

        /// <summary>
        /// Turns a named anchor into a pixel offset inside the current frame's base size. For
        /// example, with BaseWidth 16 and BaseHeight 24, Bottom gives (8, 24). Any value not
        /// listed, including a centre anchor, falls to the frame's middle.
        /// </summary>
        static Vector2 RelOriginToOrigin(Animator animator, ParticleOrigin origin)
        {
            switch (origin)
            {
                case ParticleOrigin.TopLeft: return new Vector2(0, 0);
                case ParticleOrigin.Top: return new Vector2(animator.Frame.BaseWidth / 2, 0);
                case ParticleOrigin.TopRight: return new Vector2(animator.Frame.BaseWidth, 0);
                case ParticleOrigin.Right: return new Vector2(animator.Frame.BaseWidth, animator.Frame.BaseHeight / 2);
                case ParticleOrigin.BottomRight: return new Vector2(animator.Frame.BaseWidth, animator.Frame.BaseHeight);
                case ParticleOrigin.Bottom: return new Vector2(animator.Frame.BaseWidth / 2, animator.Frame.BaseHeight);
                case ParticleOrigin.BottomLeft: return new Vector2(0, animator.Frame.BaseHeight);
                case ParticleOrigin.Left: return new Vector2(0, animator.Frame.BaseHeight / 2);
                default: return new Vector2(animator.Frame.BaseWidth / 2, animator.Frame.BaseHeight / 2);
            }
        }

        public Particle(Animator animator, double x, double y, ParticleOrigin origin)
            : this(animator, x, y, RelOriginToOrigin(animator, origin))
        {

        }

        public Particle(Animator animator, double x, double y, Vector2 origin)
            : this(animator, new Vector2(x, y), origin)
        {

        }

        public Particle(Animator animator, Vector2 position, Vector2 origin)
        {
            Animator = animator;

            // Defaults are white, no rotation, unit scale and full opacity. LastState starts as a
            // copy of this, so the first CopyState has a matching value to compare against.
            CurrentState = new State(position, Brivizo.Color.White, 0.0f, new Vector2(1, 1), 1.0);
            LastState = CurrentState;

            Origin = origin;

            // Depth is passed through LoreFinder.Depth.Get in Render to order this sprite against
            // other draws.
            Depth = 6000;

            // Ties the particle's lifetime to its animation: Animator_OnAnimationEnd removes it
            // from Core.Particles.
            Animator.OnAnimationEnd += Animator_OnAnimationEnd;
        }

        void Animator_OnAnimationEnd(Animator animator)
        {
            Core.Particles.Remove(this);
        }

        public virtual void Update(Map map)
        {
            // The animator advances before OnUpdate runs, so handlers see this frame's animation
            // frame.
            Animator.Update(Time.GameElapsed);

            if (OnUpdate != null)
                OnUpdate(this, Time.GameElapsed);
        }

        public virtual void CopyState()
        {
            // State is a struct, so this stores an independent snapshot; later tweens of
            // CurrentState leave LastState as it was.
            LastState = CurrentState;
        }

        public virtual void Render()
        {
            // Scales map units by 16 to get pixels and floors them. For example, Position (2.5,
            // 3.03) becomes (40, 48).
            var position = Vector2.Floor(Position * 16d);

            var frame = Animator.Frame;

            double x;
            // When mirrored, the frame offset is measured from the right edge. With BaseWidth 32,
            // Region.Width 20 and Offset.X 4, the horizontal offset becomes 32 - 20 - 4 = 8
            // instead of 4.
            if (Mirrored)
                x = (position.X - Origin.X) + (frame.BaseWidth - frame.Region.Width - frame.Offset.X);
            else
                x = (position.X - Origin.X) + frame.Offset.X;

            double y;
            // Flipping applies the same rule vertically, measuring Offset.Y from the bottom of the
            // base height.
            if (Flipped)
                y = (position.Y - Origin.Y) + (frame.BaseHeight - frame.Region.Height - frame.Offset.Y);
            else
                y = (position.Y - Origin.Y) + frame.Offset.Y;

            SpriteEffects e = SpriteEffects.None;
            if (Mirrored)
                e |= SpriteEffects.MirrorX;
            if (Flipped)
                e |= SpriteEffects.MirrorY;

            // Opacity is folded into the tint by multiplying the color. Both coordinates are
            // floored again so that the sprite lands on whole pixels.
            Core.MainBucket.Add(Brivizo.DrawBucketing.ScreenSprite.Draw(frame.Region.Material, new RectangleF(Calc.Floor(x), Calc.Floor(y), frame.Region.Width, frame.Region.Height), frame.Region.Source, Color * Opacity, e, LoreFinder.Depth.Get(this.Depth)));
        }

        #region Tweens

        public Vector2 Position { get { return CurrentState.Position; } set { CurrentState.Position = value; } }
        /// <summary>
        /// Because State is immutable, a single axis is changed by building a new vector that keeps
        /// the other axis.
        /// </summary>
        public double X { get { return CurrentState.Position.X; } set { CurrentState.Position = new Vector2(value, CurrentState.Position.Y); } }
        public double Y { get { return CurrentState.Position.Y; } set { CurrentState.Position = new Vector2(CurrentState.Position.X, value); } }

        public HdrColor Color { get { return CurrentState.Color; } set { CurrentState.Color = value; } }

        public double Opacity { get { return CurrentState.Opacity; } set { CurrentState.Opacity = value; } }

        public float Rotation { get { return CurrentState.Rotation; } set { CurrentState.Rotation = value; } }

        public Vector2 Scale { get { return CurrentState.Scale; } set { CurrentState.Scale = value; } }
        public double ScaleX { get { return CurrentState.Scale.X; } set { CurrentState.Scale = new Vector2(value, CurrentState.Scale.Y); } }
        public double ScaleY { get { return CurrentState.Scale.Y; } set { CurrentState.Scale = new Vector2(CurrentState.Scale.X, value); } }

        #endregion
    }
}
