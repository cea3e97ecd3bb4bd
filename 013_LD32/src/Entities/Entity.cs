/*
 * Base for every grid entity in a level. It holds tile position, a move target, animation and hat
 * or decal textures, and lock and knockout flags, and it can copy all of these to a string-keyed
 * dictionary and back. MoveTo or Move sets a target, Update calls StartMoving to pick one adjacent
 * tile the map allows, and SetMoveOffset eases the drawing offset each frame until the step lands
 * and the map and entities on that tile are told. Time is set from outside and drives all timing.
 * Restoring runs FromState, then PostLoad.
 */
using Brivizo;
using Brivizo.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LD32.Entities
{
    public abstract class Entity : IEntity, ITweenableScale
    {
        public abstract Entity CreateNew(LevelScene map, IncrementalID id);

        public LevelScene Map { get; set; }

        public IncrementalID ID { get; protected set; }

        public int TileX { get; set; }
        public int TileY { get; set; }
        public int TargetX { get; set; }
        public int TargetY { get; set; }
        public double Speed { get; set; }

        public double OffsetX { get; set; }
        public double OffsetY { get; set; }

        public HdrColor Color { get; set; }

        public SubTexture Texture { get; set; }

        /// <summary>
        /// Falls back to Color until a hat color is set; the override is nullable, so a saved null
        /// restores to following Color again.
        /// </summary>
        public HdrColor HatColor { get { return hatColor != null ? hatColor.Value : Color; } set { hatColor = value; } }
        private HdrColor? hatColor;

        public bool Moving { get; set; }
        public Direction Direction { get; set; } = Direction.DirNone;
        public Direction Facing { get; set; } = Direction.DirDown;

        public TimeSpan AnimStart { get; set; }
        public bool KeepMoving { get; set; }
        public bool Obstacle { get; set; } = true;

        /// <summary>
        /// -1 means no hat; other values index HatAnims and DecalAnims in Update.
        /// </summary>
        public int Hat { get { return hat; } set { hat = value; } }
        private int hat = -1;

        public SubTexture HatTexture { get; set; }
        public SubTexture DecalTexture { get; set; }

        public TimeSpan Time { get; set; }

        public AnimationCollection Anims { get; set; }
        public List<AnimationCollection> HatAnims { get; set; }
        public List<AnimationCollection> DecalAnims { get; set; }
        public string CurAnim { get; set; }

        public TimeSpan MoveStartTime { get; set; }
        public TimeSpan MoveDuration { get; set; }

        public bool IsPlayer { get; set; }
        public bool Locked { get; set; }
        public Entity LockSrc { get; set; }
        public virtual bool Acting { get { return Moving; } }

        public bool Ko { get; set; }
        public int KoTurns { get; set; }
        public KoStars KoStars { get; set; }
        public KoCount KoCount { get; set; }

        public Particle BrawlParticle { get; set; }

        public bool IsPickUp { get; set; }
        public bool HasKey { get; set; } = false;
        public bool HasFooting { get; set; } = true;
        public bool Possessed { get; set; }
        public bool InWater { get; set; }

        public Vector2 Scale { get; set; } = Vector2.One;
        public bool CanScale { get; set; }

        public virtual bool FloorSkinned { get { return false; } }

        public Brivizo.Color WaterColor { get; set; } = Engine.WaterColor;
        
        public Entity() 
            : this(null, new IncrementalID(0), 0, 0)
        { }

        public Entity(LevelScene map, IncrementalID id, int tileX, int tileY)
        {
            Map = map;
            ID = id;

            Speed = 1;

            TileX = tileX;
            TileY = tileY;

            Color = Brivizo.Color.White;
        }

        /// <summary>
        /// Replaces this entity's fields with a snapshot from ToState. Particles on the current map
        /// are removed first; PostLoad recreates them from the restored state. Each key is read
        /// with a cast, so a missing key or a value of another type throws. The animStart and time
        /// keys are not read: Time comes from the map, and PostLoad resets AnimStart.
        /// </summary>
        public virtual void FromState(Dictionary<string, object> state)
        {
            if (Map != null)
            {
                if (KoCount != null)
                    Map.RemoveParticle(KoCount);
                if (KoStars != null)
                    Map.RemoveParticle(KoStars);
                if (BrawlParticle != null)
                    Map.RemoveParticle(BrawlParticle);
            }

            hat = (int)state["hat"];

            TileX = (int)state["tileX"];
            TileY = (int)state["tileY"];
            TargetX = (int)state["targetX"];
            TargetY = (int)state["targetY"];
            Speed = (double)state["speed"];

            OffsetX = (double)state["offsetX"];
            OffsetY = (double)state["offsetY"];

            Color = (HdrColor)state["color"];
            Texture = (SubTexture)state["texture"];

            Moving = (bool)state["moving"];
            Direction = (Direction)state["direction"];
            Facing = (Direction)state["facing"];
            KeepMoving = (bool)state["keepMoving"];
            Obstacle = (bool)state["obstacle"];

            HatTexture = (SubTexture)state["hatTexture"];
            DecalTexture = (SubTexture)state["decalTexture"];

            Time = Map != null ? Map.Time : TimeSpan.Zero;
            Anims = (AnimationCollection)state["anims"];
            HatAnims = (List<AnimationCollection>)state["hatAnims"];
            DecalAnims = (List<AnimationCollection>)state["decalAnims"];
            CurAnim = (string)state["curAnim"];

            MoveStartTime = (TimeSpan)state["moveStartTime"];
            MoveDuration = (TimeSpan)state["moveDuration"];

            IsPlayer = (bool)state["isPlayer"];
            Locked = (bool)state["locked"];
            Ko = (bool)state["ko"];
            KoTurns = (int)state["koTurns"];
            IsPickUp = (bool)state["isPickUp"];
            HasKey = (bool)state["hasKey"];
            HasFooting = (bool)state["hasFooting"];
            Possessed = (bool)state["possessed"];
            InWater = (bool)state["inWater"];

            Scale = (Vector2)state["scale"];
            CanScale = (bool)state["canScale"];
            WaterColor = (Brivizo.Color)state["waterColor"];

            hatColor = (HdrColor?)state["hatColor"];

            // Only the ID is kept here because the entity it names may not be restored yet;
            // PostLoad resolves it.
            _lockSrcId = (IncrementalID)state["lockSrcId"];
        }
        /// <summary>
        /// Second phase of restoring, to run after FromState on all entities so the lock source is
        /// in Map.Entities. CurAnim is cleared first so SwitchAnimation does not skip the saved
        /// name as already current.
        /// </summary>
        public virtual void PostLoad()
        {
            var anim = CurAnim;
            CurAnim = null;
            SwitchAnimation(anim);
            AnimStart = Time;

            if (Locked)
            {
                // Takes the first non-null entity with the saved ID, or null if there is none; the
                // stored ID is then reset to the default.
                LockSrc = Map.Entities.Where(e => e != null && e.ID == _lockSrcId).FirstOrDefault();
                _lockSrcId = new IncrementalID();
            }

            SetKoParticles();
            SetBrawlParticle();
        }

        public void OverwriteID(IncrementalID id)
        {
            ID = id;
        }
        /// <summary>
        /// Hooks called by PostLoad. They are empty here, so base entities get no KO or brawl
        /// particles after loading.
        /// </summary>
        public virtual void SetKoParticles()
        {
        }
        public virtual void SetBrawlParticle()
        {
        }
         
        IncrementalID _lockSrcId;

        /// <summary>
        /// LockSrc is saved by its ID, or by the default ID when it is null. The "__new" entry
        /// holds this type's CreateNew, so a restorer can make a blank instance of the right
        /// subclass before calling FromState.
        /// </summary>
        public virtual Dictionary<string, object> ToState()
        {
            var d = new Dictionary<string, object>();

            d["hat"] = hat;

            d["tileX"] = TileX;
            d["tileY"] = TileY;
            d["targetX"] = TargetX;
            d["targetY"] = TargetY;
            d["speed"] = Speed;

            d["offsetX"] = OffsetX;
            d["offsetY"] = OffsetY;

            d["color"] = Color;
            d["texture"] = Texture;

            d["moving"] = Moving;
            d["direction"] = Direction;
            d["facing"] = Facing;
            d["animStart"] = AnimStart;
            d["keepMoving"] = KeepMoving;
            d["obstacle"] = Obstacle;

            d["hatTexture"] = HatTexture;
            d["decalTexture"] = DecalTexture;

            d["time"] = Time;
            d["anims"] = Anims;
            d["hatAnims"] = HatAnims;
            d["decalAnims"] = DecalAnims;
            d["curAnim"] = CurAnim;

            d["moveStartTime"] = MoveStartTime;
            d["moveDuration"] = MoveDuration;

            d["isPlayer"] = IsPlayer;
            d["locked"] = Locked;
            d["lockSrcId"] = LockSrc != null ? LockSrc.ID : new IncrementalID();
            d["ko"] = Ko;
            d["koTurns"] = KoTurns;
            d["isPickUp"] = IsPickUp;
            d["hasKey"] = HasKey;
            d["hasFooting"] = HasFooting;
            d["possessed"] = Possessed;
            d["inWater"] = InWater;

            d["scale"] = Scale;
            d["canScale"] = CanScale;
            d["waterColor"] = WaterColor;

            d["hatColor"] = hatColor;

            d["__new"] = new Func<LevelScene, IncrementalID, Entity>(CreateNew);

            return d;
        }

        public virtual void SwitchFloorTheme(int floor)
        {
            
        }

        /// <summary>
        /// A moving entity with no direction starts its next one-tile step, and one with a
        /// direction advances its offset. A multi-tile move therefore runs as single steps, each
        /// started on the frame after the last one lands, until StartMoving finds the target
        /// reached.
        /// </summary>
        public virtual void Update()
        {
            if (Moving && Direction == Direction.DirNone)
                StartMoving();
            if (Direction != Direction.DirNone)
                SetMoveOffset();
            
            if (Anims != null)
            {
                // The collection may report a different animation name than the one asked for,
                // such as when one hands over to another; the entity then switches so CurAnim
                // follows. Hat and decal frames use the same name, facing and elapsed time to stay
                // in step with the body.
                var frame = Anims.GetFrame(CurAnim ?? "stand", Facing, Time - AnimStart);
                Texture = frame.Texture;
                if (frame.AnimName != CurAnim)
                    SwitchAnimation(frame.AnimName);
                if (hat > -1)
                {
                    HatTexture = HatAnims[hat].GetFrame(CurAnim ?? "stand", Facing, Time - AnimStart).Texture;
                    if (DecalAnims != null)
                        DecalTexture = DecalAnims[hat].GetFrame(CurAnim ?? "stand", Facing, Time - AnimStart).Texture;
                }
            }

            // Each channel is 1.25 plus 2.75 times (sin(5t + phase)/2 + 0.5)^5, so it stays
            // between 1.25 and 4.0. At t = 0 the base is 0.5, and 0.5^5 = 0.03125 gives about
            // 1.34. The first and third phases, 0 and 2π, pulse together, and the second is half a
            // cycle off. Guests tint only their hat.
            if (Possessed)
            {
                const double coefficient = 2.75;
                const double min = 1.25;
                var color = new HdrColor(min + (float)Math.Pow(Math.Sin(Time.TotalSeconds * 5) / 2 + 0.5, 5) * coefficient,
                    min + (float)Math.Pow(Math.Sin(Time.TotalSeconds * 5 + (float)Math.PI) / 2 + 0.5, 5) * coefficient,
                    min + (float)Math.Pow(Math.Sin(Time.TotalSeconds * 5 + 2 * (float)Math.PI) / 2 + 0.5, 5) * coefficient,
                    1);
                if (this is Guest)
                    HatColor = color;
                else
                    Color = color;
            }
        }

        /// <summary>
        /// The loop and timing flags come from the current animation, not the new one. Asking again
        /// for the current looping animation is ignored so it does not restart. Otherwise CurAnim
        /// changes, and AnimStart resets to Time unless the current animation keeps its timing.
        /// </summary>
        public virtual void SwitchAnimation(string name)
        {
            var anim = Anims.GetAnimation(CurAnim ?? "stand");
            if (anim.Loops && name == CurAnim)
                return;
            CurAnim = name;
            if (!anim.KeepTiming)
                AnimStart = Time;
        }

        public static void MovedToTile(Entity ent, int x, int y)
        {
            ent.MovedToTile(x, y);
        }
        /// <summary>
        /// Tells the map about the landing using the entity's own tile, then calls EntMovedOn on
        /// every other entity standing on (x, y).
        /// </summary>
        protected virtual void MovedToTile(int x, int y)
        {
            Map.MovedToTile(this, TileX, TileY);
            foreach (var other in Map.Entities.Where(e => e != this))
                if (other.TileX == x && other.TileY == y)
                    other.EntMovedOn(this);
        }
        protected virtual void StartMoveToTile(int x, int y)
        {
            Map.StartMoveToTile(this, x, y);
        }
        public virtual void EntMovedOn(Entity ent)
        {
        }

        public virtual bool CreatesUndoIfMovedOnto(Entity ent)
        {
            return false;
        }
        public virtual void PreEntMoveOn(Entity ent)
        {
        }

        /// <summary>
        /// Progress is the time since MoveStartTime divided by MoveDuration, clamped to 0..1. For
        /// example, 0.1 s into a 0.2 s step left gives 0.5 and OffsetX -0.5. TileX and TileY stay
        /// on the source tile until progress reaches 1; then the tile steps, offsets and direction
        /// clear, and landing notices go out.
        /// </summary>
        public void SetMoveOffset()
        {
            var ratio = Calc.Clamp((Time - MoveStartTime).TotalSeconds / MoveDuration.TotalSeconds, 0.0, 1.0);
            if (ratio >= 1)
            {
                if (Direction == Direction.DirLeft)
                    TileX--;
                else if (Direction == Direction.DirRight)
                    TileX++;
                else if (Direction == Direction.DirUp)
                    TileY--;
                else if (Direction == Direction.DirDown)
                    TileY++;
                OffsetX = 0;
                OffsetY = 0;
                Direction = Direction.DirNone;
                MovedToTile(this, TileX, TileY);
            }
            else
            {
                if (Direction == Direction.DirLeft)
                    OffsetX = Calc.Lerp(0.0, -1.0, ratio);
                else if (Direction == Direction.DirRight)
                    OffsetX = Calc.Lerp(0.0, 1.0, ratio);
                else if (Direction == Direction.DirUp)
                    OffsetY = Calc.Lerp(0.0, -1.0, ratio);
                else if (Direction == Direction.DirDown)
                    OffsetY = Calc.Lerp(0.0, 1.0, ratio);

                // The destination is checked for water entry past 70 percent and for water exit
                // between 30 and 70 percent, and each check repeats every frame in its window.
                if (ratio > 0.7)
                {
                    Map.CheckWaterEnter(this, TranslateX(TileX, Direction), TranslateY(TileY, Direction));
                }
                else if (ratio > 0.3)
                {
                    Map.CheckWaterExit(this, TranslateX(TileX, Direction), TranslateY(TileY, Direction));
                }
            }
        }

        /// <summary>
        /// Takes one step toward the target, trying left, up, right, then down, so a target up and
        /// to the right is reached by going up first. Step time is the engine's base duration
        /// divided by Speed, so Speed 2 halves it. Facing turns even if the map refuses the tile,
        /// and the move then stops.
        /// </summary>
        public void StartMoving()
        {
            if (TargetX == TileX && TargetY == TileY)
            {
                StopMoving();
                return;
            }
            // Entities without footing keep the stand animation while they move.
            SwitchAnimation(HasFooting ? "walk" : "stand");
            MoveStartTime = Time;
            MoveDuration = TimeSpan.FromSeconds(Engine.MoveDuration.TotalSeconds * (1.0 / Speed));
            int tileX = TileX, tileY = TileY;
            if (TargetX < TileX)
            {
                Direction = Direction.DirLeft;
                tileX--;
                tileY = TileY;
            }
            else if (TargetY < TileY)
            {
                Direction = Direction.DirUp;
                tileX = TileX;
                tileY--;
            }
            else if (TargetX > TileX)
            {
                Direction = Direction.DirRight;
                tileX++;
                tileY = TileY;
            }
            else if (TargetY > TileY)
            {
                Direction = Direction.DirDown;
                tileX = TileX;
                tileY++;
            }
            Facing = Direction;
            if (Map.CanMoveTo(this, tileX, tileY, HasFooting))
            {
                StartMoveToTile(tileX, tileY);
            }
            else
            {
                StopMoving();
            }
        }

        /// <summary>
        /// Pushes the entity one tile if the map allows it, checked without footing. A locked
        /// entity and its lock source are both released, set to stand and stripped of brawl
        /// particles. The list holds those released entities and is empty when nothing was locked
        /// or the tile is blocked. The slide is a normal one-tile Move that Update picks up.
        /// </summary>
        public List<Entity> Slide(Direction direction)
        {
            var list = new List<Entity>();
            
            if (Map.CanMoveTo(this, direction == Direction.DirRight ? TileX + 1 : (direction == Direction.DirLeft ? TileX - 1 : TileX), direction == Direction.DirUp ? TileY - 1 : (direction == Direction.DirDown ? TileY + 1 : TileY), false))
            {
                if (Locked)
                {
                    list.Add(this);
                    Locked = false;
                    SwitchAnimation("stand");
                    if (BrawlParticle != null)
                    {
                        Map.RemoveParticle(BrawlParticle);
                        BrawlParticle = null;
                    }
                    if (LockSrc != null)
                    {
                        list.Add(LockSrc);
                        LockSrc.Locked = false;
                        LockSrc.SwitchAnimation("stand");
                        if (LockSrc.BrawlParticle != null)
                        {
                            Map.RemoveParticle(LockSrc.BrawlParticle);
                            LockSrc.BrawlParticle = null;
                        }
                        LockSrc = null;
                    }
                }
                Move(direction);
            }
            return list;
        }

        /// <summary>
        /// The stand animation is skipped while KeepMoving is set, and OnStoppedMoving is raised
        /// last so handlers see the cleared state.
        /// </summary>
        public void StopMoving()
        {
            Moving = false;
            Direction = Direction.DirNone;
            if (!KeepMoving)
                SwitchAnimation("stand");
            if (OnStoppedMoving != null)
                OnStoppedMoving(this);
        }

        public void MoveTo(int x, int y)
        {
            Moving = true;
            TargetX = x;
            TargetY = y;
        }
        /// <summary>
        /// Sets a target count tiles away on one axis; DirNone leaves the target and Moving
        /// unchanged.
        /// </summary>
        public void Move(Direction direction, int count = 1)
        {
            switch (direction)
            {
                case Direction.DirDown: MoveTo(TileX, TileY + count); break;
                case Direction.DirUp: MoveTo(TileX, TileY - count); break;
                case Direction.DirLeft: MoveTo(TileX - count, TileY); break;
                case Direction.DirRight: MoveTo(TileX + count, TileY); break;
            }
        }

        public virtual bool CanPass(Entity ent)
        {
            return !Obstacle;
        }

        public override string ToString()
        {
            return string.Format("{0}({1}:{2},{3})", GetType().Name, ID, TileX, TileY);
        }

        /// <summary>
        /// Gives the neighbouring coordinate in that direction; directions on the other axis, and
        /// DirNone, return the input unchanged.
        /// </summary>
        public static int TranslateX(int tileX, Direction dir)
        {
            switch (dir)
            {
                case Direction.DirLeft: return tileX - 1;
                case Direction.DirRight: return tileX + 1;
            }
            return tileX;
        }
        public static int TranslateY(int tileY, Direction dir)
        {
            switch (dir)
            {
                case Direction.DirUp: return tileY - 1;
                case Direction.DirDown: return tileY + 1;
            }
            return tileY;
        }
        public static Point Translate(Point pos, Direction dir)
        {
            return new Point(TranslateX(pos.X, dir), TranslateY(pos.Y, dir));
        }
        public static Point Translate(Entity ent, Direction dir)
        {
            return new Point(TranslateX(ent.TileX, dir), TranslateY(ent.TileY, dir));
        }

        public virtual bool IsFloorEntity { get { return false; } }

        public event StoppedMovingHandler OnStoppedMoving;

        /// <summary>
        /// Each setter rebuilds Scale with one component replaced, so tweens can drive each axis
        /// separately.
        /// </summary>
        public double ScaleX { get { return Scale.X; } set { Scale = new Vector2(value, Scale.Y); } }
        public double ScaleY { get { return Scale.Y; } set { Scale = new Vector2(Scale.X, value); } }
    }
}
