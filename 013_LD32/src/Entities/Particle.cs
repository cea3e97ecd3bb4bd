using Brivizo;
using System;

namespace LD32.Entities
{
    /// <summary>
    /// An effect drawn over the level: an animation of a collection at a place in tile units,
    /// until its life has passed (forever with a life of zero). Its clock starts at its first
    /// Update.
    /// </summary>
    public class Particle
    {
        static readonly IDGenerator ids = new IDGenerator();
        TimeSpan? start;

        public Particle(AnimationCollection anims, string anim, Direction direction, double x, double y, TimeSpan life)
        {
            ID = ids.GetID();
            Anims = anims;
            Anim = anim;
            Direction = direction;
            X = x;
            Y = y;
            Life = life;
        }

        public IncrementalID ID { get; private set; }

        public double X { get; set; }
        public double Y { get; set; }

        public SubTexture Texture { get; set; }

        /// <summary>
        /// Bit 0 mirrors the texture, bit 1 flips it.
        /// </summary>
        public int FX { get; set; }

        public TimeSpan Time { get; set; }

        public AnimationCollection Anims { get; set; }
        public string Anim { get; set; }
        public Direction Direction { get; set; }
        public TimeSpan Life { get; set; }

        public TimeSpan Elapsed { get { return start == null ? TimeSpan.Zero : Time - start.Value; } }

        public bool Dead { get; set; }

        public virtual void Update()
        {
            if (start == null)
                start = Time;
            if (Life > TimeSpan.Zero && Elapsed >= Life)
                Dead = true;
            if (Anims != null)
                Texture = Anims.GetFrame(Anim, Direction, Elapsed).Texture;
        }
    }

    /// <summary>
    /// The stars over a knocked-out guest.
    /// </summary>
    public class KoStars : Particle
    {
        public KoStars(int tileX, int tileY)
            : base(Animations.KoStars, "default", Direction.DirDown, tileX, tileY, TimeSpan.Zero)
        {
        }
    }

    /// <summary>
    /// The turns a knocked-out guest has left, from 8 down to 1.
    /// </summary>
    public class KoCount : Particle
    {
        public KoCount(int tileX, int tileY)
            : base(Animations.KoCount, "8", Direction.DirDown, tileX, tileY, TimeSpan.Zero)
        {
        }

        public void SetCounter(int count)
        {
            Anim = count.ToStringInvariant();
        }
    }

    /// <summary>
    /// A fist hitting the tile from the given side, once.
    /// </summary>
    public class Punch : Particle
    {
        public Punch(Direction direction, int tileX, int tileY)
            : base(Animations.Punch, "default", direction, tileX, tileY, Animations.Punch.Duration)
        {
        }
    }

    /// <summary>
    /// Sets off an explosion at a random place within the spread around its centre every
    /// Interval, until its duration has passed (forever with a duration of zero).
    /// </summary>
    public class ExplosionEmitter : Particle
    {
        protected readonly LevelScene Map;
        protected readonly Random Random = new RNG();
        readonly double spreadX, spreadY;
        TimeSpan next;

        public ExplosionEmitter(LevelScene map, TimeSpan duration, double x, double y, double spreadX, double spreadY)
            : base(null, null, Direction.DirDown, x, y, duration)
        {
            Map = map;
            this.spreadX = spreadX;
            this.spreadY = spreadY;
            Interval = TimeSpan.FromSeconds(0.05);
        }

        public TimeSpan Interval { get; set; }

        public override void Update()
        {
            base.Update();
            while (!Dead && Elapsed >= next)
            {
                next += Interval;
                var part = Emit(X + (Random.NextDouble() * 2 - 1) * spreadX, Y + (Random.NextDouble() * 2 - 1) * spreadY);
                part.FX = Random.Next(2);
                Map.AddParticle(part);
            }
        }

        protected virtual Particle Emit(double x, double y)
        {
            var anims = Animations.Explosions[Random.Next(Animations.Explosions.Count)];
            return new Particle(anims, "default", Direction.DirDown, x, y, anims.Duration);
        }
    }

    /// <summary>
    /// Throws hats up from random places within the spread; they fall back and are gone after a
    /// second.
    /// </summary>
    public class HatEmitter : ExplosionEmitter
    {
        public HatEmitter(LevelScene map, TimeSpan duration, double x, double y, double spreadX, double spreadY)
            : base(map, duration, x, y, spreadX, spreadY)
        {
            Interval = TimeSpan.FromSeconds(0.15);
        }

        protected override Particle Emit(double x, double y)
        {
            return new FlyingHat(Animations.HatItemAnims[Random.Next(Animations.HatItemAnims.Count)], x, y, (Random.NextDouble() * 2 - 1) * 3, -4 - Random.NextDouble() * 4);
        }

        class FlyingHat : Particle
        {
            const double Gravity = 12;
            readonly double startX, startY, speedX, speedY;

            public FlyingHat(AnimationCollection anims, double x, double y, double speedX, double speedY)
                : base(anims, "default", Direction.DirDown, x, y, TimeSpan.FromSeconds(1))
            {
                startX = x;
                startY = y;
                this.speedX = speedX;
                this.speedY = speedY;
            }

            public override void Update()
            {
                base.Update();
                var t = Elapsed.TotalSeconds;
                X = startX + speedX * t;
                Y = startY + speedY * t + Gravity * t * t / 2;
            }
        }
    }
}
