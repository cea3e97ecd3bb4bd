/*
 * Runs one turn-based puzzle level: Start builds entities from the level's objects, Move turns a
 * direction press into a player step or a hat push, and Update keeps calling the staged enemy turn
 * in EnemyTakeTurn until no entity is acting, then reopens input. Undo snapshots hold every
 * entity's state, each tile layer's data and the current music, capped at MaxUndoCount, and
 * FromState rebuilds the whole scene from one. The scene also serves as the grid for the A* search
 * in the Fab ending, where Fab walks to a door, and it drives the end effects (closing viewport,
 * fades, white-out, color wipe) before asking the Game for the next level. Start must run before
 * Update, Render or input, because it creates the Entities and particles lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brivizo;
using Brivizo.Input;
using Brivizo.Serialization;
using Brivizo.Tweening;
using Brivizo.Localization;
using LD32.Json;
using LD32.Entities;
using Key = LD32.Entities.Key;

namespace LD32
{ 
    /// <summary>
    /// Implements ISceneInput for the input callbacks and IGridProvider, so the A* search built in
    /// EnemyTakeTurn can query OutOfBounds, Traversable and Reachable on this scene.
    /// </summary>
    public class LevelScene : Scene, ISceneInput, IGridProvider
    {
        /// <summary>
        /// Upper bound on stored snapshots: once the list holds 99, AddUndoState drops the oldest
        /// before it appends, so the count stays at 99.
        /// </summary>
        public const int MaxUndoCount = 99;
        private bool canReset = true;
        

        /// <summary>
        /// Reset is refused once the level is finished or the Fab ending is running, whatever the
        /// stored flag says; the setter only changes the stored flag.
        /// </summary>
        public bool CanReset
        {
            get { return canReset && !finished && !fabEnd; }
            set { canReset = value; }
        }
        

        /// <summary>
        /// Undo is allowed only while the scene waits for player input with no enemy turn, no
        /// pending scene change and no ending in progress, so FromState never swaps out entities in
        /// the middle of a turn.
        /// </summary>
        public bool CanUndo
        {
            get { return waitingForInput && !enemyTurn && !NextScene && !finished && !fabEnd; }
        }

 
        /// <summary>
        /// Static, so every scene shares one target; ResizeScaleTarget recreates it whenever the
        /// current render target's size differs, and Render uses it only for the undo pixel effect.
        /// </summary>
        private static RenderTarget scaleTarget;
        

        

        private Level level;
        /// <summary>
        /// Set by Finish; it blocks movement, confirm, cancel and enemy turns, and once
        /// sceneEndTime has passed it lets AnyKey leave the level.
        /// </summary>
        private bool finished;
        private ColorWipe colorWipe;
        
        public Hud Hud;

        /// <summary>
        /// Both stay -1 unless the name-based constructor parses a name such as "3-2"; Start copies
        /// them into the Hud.
        /// </summary>
        private int floorNumber, mapNumber;
        public string LevelName { get; protected set; }
        public List<Entity> Entities;
        private List<Particle> particles;
        protected Player player;
        
        /// <summary>
        /// Turn state: playerTurn means Update should open input once nothing is acting, enemyTurn
        /// makes Update keep calling EnemyTakeTurn, and waitingForInput lets Move act on a press.
        /// </summary>
        private bool playerTurn;
        private bool enemyTurn;
        private bool waitingForInput;
        /// <summary>
        /// -1 tells EnemyTakeTurn to take a fresh snapshot; 0 to 3 are the stages and 4 means every
        /// stage is done. entityIndex is the position inside the current stage's list and persists
        /// between calls, so a stage that returned early resumes where it stopped.
        /// </summary>
        private int turnStage;
        private int entityIndex;

        /// <summary>
        /// Finish sets these 3.5 seconds apart; PlayerMoved uses the span between them as the
        /// length of the viewport-closing tweens.
        /// </summary>
        private TimeSpan sceneEndTime;
        private TimeSpan finishedTime;

        /// <summary>
        /// Direction buffered by Move; Update replays it once input opens and clears it at the end
        /// of every frame, so a buffered press lasts at most one frame.
        /// </summary>
        private Direction moveDir = Direction.DirNone;
        
        /// <summary>
        /// fabEnd marks the Fab ending, trueEnd its final form where Fab's hat count reaches 4, fab
        /// is the Fab entity involved and fabPath holds the remaining path tiles, which
        /// EnemyTakeTurn consumes from the front.
        /// </summary>
        private bool fabEnd;
        private bool trueEnd;
        private Fab fab;
        private List<Point> fabPath;

        /// <summary>
        /// When fadeViewport is set, Render draws viewport as a black rectangle and then draws the
        /// player over it; the PlayerMoved tweens grow the rectangle from the centre.
        /// </summary>
        private bool fadeViewport;
        private Rectangle viewport;

        public System.Random Random { get; set; }
        
        private bool started;
        /// <summary>
        /// Vertical offset handed to RenderEntity for the player during the viewport fade; the
        /// AnyKey tween drives it negative.
        /// </summary>
        private double beaY;

        /// <summary>
        /// Set by Finish; makes Update switch the player to walking upward after the end time, and
        /// adds the beaY tween to the exit fade.
        /// </summary>
        private bool moveBea;
        
        private bool fadeOut;
        
        private bool whiteOut;
        private double whiteAlpha;

        /// <summary>
        /// Snapshot of Entities that stages 0 and 1 walk, reused between turns to avoid
        /// reallocating.
        /// </summary>
        private List<Entity> turnEntities = new List<Entity>();

        public Boolean Paused { get; set; }
        public TimeSpan PauseStart { get; set; }
        public TimeSpan PauseEnd { get; set; }

        public TimeSpan Time { get; set; }
        public Boolean InEditor { get; set; }
        public Boolean DisableMenu { get; set; }

        /// <summary>
        /// What should the camera position on?
        /// If null, the player.
        /// </summary>
        public ICameraTarget CameraTarget { get; set; }

        /// <summary>
        /// Filled in stage 2 with the entities a sliding guest reports from Slide, without
        /// duplicates; stage 3 gives each guest among them another turn.
        /// </summary>
        private List<Entity> unlockedEntities;
        private bool playMusic;
        private Brivizo.Tweening.IBaseTween fadeTween;

        /// <summary>
        /// Loads the level from JSON, sets up the Hud if one is given and starts the level music.
        /// Entities are not created here but in Start.
        /// </summary>
        public LevelScene(Brivizo.ContentManager content, MapJson json, Game game, Hud hud, string stage, int scale = 2, bool playMusic = true)
            : base(game, scale)
        {
            Content = content;
            unlockedEntities = new List<Entity>();
            this.playMusic = playMusic;
            level = new Level(Content, json, null);
            LevelName = level.Name;
            Random = new Brivizo.RNG();

            Hud = hud;
            if (Hud != null)
            {
                Hud.Content = Content;
                Hud.VisibleIcons = level.VisibleIcons;
                // A non-blank stage name is passed to the localizer together with the level's own
                // name; otherwise the level's name is shown unchanged.
                if (!string.IsNullOrWhiteSpace(stage))
	            {
                    Hud.Name = Localization.LocalizeMapName(stage, level.Name);
	            }
                else
                {
                    Hud.Name = level.Name;
                }
                // The Hud pulls the undo count through this delegate, which reads the undo list
                // created at the end of this constructor.
                Hud.GetUndoCount = GetUndoCount;
            }
            floorNumber = -1;
            mapNumber = -1;
            
            // Music is recorded in currentMusic only when it is actually played, so undo snapshots
            // restore just music that was started.
            if (level.Music != null)
            {
                if (playMusic)
                {
                    game.PlayMusic(level.Music, true);
                    currentMusic = level.Music;
                    loopCurrentMusic = true;
                }

            }

            
            // Scene and Hud start fully transparent; StartEffects tweens them in from black once
            // Start runs.
            SceneColor = Color.TransparentBlack;
            if (Hud != null)
            {
                Hud.SceneColor = Color.TransparentBlack;
            }
            // Created here and not in Start, so GetUndoCount and AddUndoState work as soon as the
            // scene exists.
            undo = new List<UndoState>();
            defaultScale = scale;
        }

        /// <summary>
        /// Looks the map up in Maps.MapData by name and parses a "floor-map" name: "3-2" gives
        /// floor 3 and map 2, while a name without exactly one dash keeps -1 for both.
        /// </summary>
        public LevelScene(string name, Game game, Hud hud, int scale = 2, bool playMusic = true)
            : this(game.Content, Maps.MapData[name], game, hud, name, scale, playMusic)
        {
            LevelName = name;
            var words = name.Split('-');
            if (words.Length == 2)
            {
                // Convert.ToInt32 throws on text that is not a valid int; both values return to -1
                // together, so "3-a" gives -1 and -1 rather than 3 and -1.
                try
                {
                    floorNumber = ParseInt(words[0]);
                    mapNumber = ParseInt(words[1]);
                }
                catch
                {
                    floorNumber = -1;
                    mapNumber = -1;
                }
            }
        }

        /// <summary>
        /// Skips the level when reset is allowed: with a Fab present it starts the Fab ending at
        /// once, and otherwise it finishes with a fade and the walk-off.
        /// </summary>
        public void Skip()
        {
            if (CanReset)
            {
                // Only the first Fab in the entity list is used.
                var fab = Entities.Where(e => e is Fab).Select(e => (Fab)e).FirstOrDefault();
                if (fab != null)
                {
                    FabEnd(fab);
                    // Closing input and starting an enemy turn makes Update call EnemyTakeTurn,
                    // which enters the fabEnd branch on its next run.
                    waitingForInput = false;
                    StartEnemyTurn();
                }
                else
                {
                    Finish(true, true);
                }
            }
        }
        
        public int GetUndoCount()
        {
            return undo.Count;
        }

        private List<UndoState> undo;

        private string currentMusic;
        private bool loopCurrentMusic;
        

        /// <summary>
        /// Appends a snapshot of the current scene; at the cap the oldest entry is removed first,
        /// so undo history only ever loses its earliest steps.
        /// </summary>
        public void AddUndoState()
        {
            if (undo.Count < MaxUndoCount)
            {
                undo.Add(CreateUndo());
            }
            else
            {
                undo.RemoveAt(0);
                undo.Add(CreateUndo());
            }
        }

        private Brivizo.Tweening.IBaseTween undoTween;
        private int defaultScale;
        private double undoScale;

        /// <summary>
        /// Pops the newest snapshot and restores it, then starts the shrinking pixel effect.
        /// Nothing happens when CanUndo is false or the list is empty.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo)
                return;
            if (undo.Count > 0)
            {
                UndoState state = undo[undo.Count - 1];
                undo.RemoveAt(undo.Count - 1);
                FromState(state);

                //Effect! wooo
                if (undoTween != null)
                    undoTween.Cancel();
                // undoScale runs from 5 to 1 over 0.27 seconds; Render pixelates the frame while
                // this tween is running and undoScale still changes the rounded scale.
                undoScale = 5;
                undoTween = Tween.Generic<double>(() => undoScale, (v) => undoScale = v, Calc.Lerp)
                    .From(5).To(1).Duration(0.27).OnTick(v => undoScale = v).Start();
                //effect end
            }
        }


        /// <summary>
        /// Captures each entity's ToState keyed by its ID, the player and Fab IDs so FromState can
        /// rebind those fields, every layer's tile data with its bounds, and the current music.
        /// </summary>
        public UndoState CreateUndo()
        {
            UndoState state = new UndoState();
            foreach (var e in Entities)
            {
                state.Entities[e.ID] = e.ToState();
            }
            // The default ID stands in for a missing player or Fab; FromState then finds no match
            // and leaves that field as it was.
            state.PlayerID = player == null ? default(IncrementalID) : player.ID;
            state.FabID = fab == null ? default(IncrementalID) : fab.ID;
            for (int i = 0; i < level.Map.Layers.Count; i++)
            {
                var layer = level.Map.Layers[i];
                // Tile data is copied into a new list, so later tile switches do not alter the
                // snapshot. A missing layer is stored as null, and FromState leaves that layer
                // untouched.
                if (layer == null || layer.Data == null)
                    state.LayerData[i] = null;
                else
                    state.LayerData[i] = new Tuple<List<int>, Rectangle>(new List<int>(layer.Data), new Rectangle(layer.X, layer.Y, layer.Width, layer.Height));
            }
            state.Music = currentMusic;
            state.LoopMusic = loopCurrentMusic;
            return state;
        }

        public void ClearUndo()
        {
            undo.Clear();
        }

        /// <summary>
        /// Replaces the live scene with a snapshot: every entity and particle is removed through
        /// the scene methods so the level's lists are cleared too, then entities are rebuilt,
        /// layers restored and the turn reset to waiting for input.
        /// </summary>
        public void FromState(UndoState state)
        {
            foreach (var ent in Entities.SafeEnumerate())
                RemoveEntity(ent);
            foreach (var part in particles.SafeEnumerate())
                RemoveParticle(part);
            foreach (var kvp in state.Entities)
            {
                // Each saved state carries a factory under "__new" that receives this scene and
                // the saved ID, so rebuilt entities keep their original IDs before FromState fills
                // in the rest.
                var ent = ((Func<LevelScene, IncrementalID, Entity>)kvp.Value["__new"])(this, kvp.Key);
                ent.FromState(kvp.Value);
                AddEntity(ent);
            }
            // PostLoad runs only after every entity has been added, and player and fab are rebound
            // by saved ID; otherwise those fields would keep pointing at the removed instances.
            foreach (var e in Entities)
            {
                e.PostLoad();
                if (e.ID == state.PlayerID)
                    player = e as Player;
                if (e.ID == state.FabID)
                    fab = e as Fab;
            }

            foreach (var kvp in state.LayerData)
            {
                if (kvp.Value != null)
                {
                    level.Map.Layers[kvp.Key].Data = new ReflectableList<int>(kvp.Value.Item1);
                    level.Map.Layers[kvp.Key].X = kvp.Value.Item2.Left;
                    level.Map.Layers[kvp.Key].Y = kvp.Value.Item2.Top;
                    level.Map.Layers[kvp.Key].Width = kvp.Value.Item2.Width;
                    level.Map.Layers[kvp.Key].Height = kvp.Value.Item2.Height;
                }
            }
            
            // turnStage -1 makes the next enemy turn start from a fresh snapshot, and
            // waitingForInput reopens input at once.
            playerTurn = true;
            enemyTurn = false;
            waitingForInput = true;
            entityIndex = 0;
            turnStage = -1;
            Maps.CurrentTileDefs.Reset();
            if (Hud != null)
                Hud.HasKey = player.HasKey;
            // The rebuilt player is a new object, so the stop-moving handler has to be attached to
            // it for PlayerMoved to fire again.
            player.OnStoppedMoving += _PlayerMoved;

            //restore music
            currentMusic = state.Music;
            loopCurrentMusic = state.LoopMusic;
            if (currentMusic != null)
            {
                Game.PlayMusic(currentMusic, loopCurrentMusic);
            }
        }

        /// <summary>
        /// Toggles the help diagram; the sound plays only when help is not hidden and the visible
        /// icon list is null or not empty.
        /// </summary>
        public void Help(TimeSpan time)
        {
            if (Hud == null)
                return;
            Hud.ShowDiagram = !Hud.ShowDiagram;
            if (!Hud.HideHelp && (Hud.VisibleIcons == null || Hud.VisibleIcons.Count > 0)) Game.PlaySound(Hud.ShowDiagram ? "hintopen" : "hintclose", false);
        }

        private int ParseInt(string token)
        {
            return Convert.ToInt32(token);
        }

        public void MouseDown(TimeSpan time)
        {
        }

        public void MouseUp(TimeSpan time)
        {
        }

        /// <summary>
        /// Ignored once finished or while a scene change is pending. When the Hud confirms the exit
        /// the game skips to another scene; otherwise the exit prompt is closed.
        /// </summary>
        public void Confirm(TimeSpan time)
        {
            if (finished || NextScene)
                return;
            
            if (Hud != null)
            {
                if (Hud.ConfirmExit())
                    Game.SkipToScene(-1, 0);
                else
                    Hud.ExitToTitle = false;
            }
        }

        [Localizable(false, "Shown after beating the final level.")]
        public static string FinalBossCongrats = "You did it, you defeated Fab and his magic!";

        /// <summary>
        /// Toggles the exit-to-title prompt unless the level is over, the Fab ending runs, there is
        /// no Hud or the menu is disabled; it returns false on every path.
        /// </summary>
        public bool Cancel(TimeSpan time)
        {
            if (finished || NextScene || fabEnd)
                return false;
            if (Hud == null)
                return false;
            if (DisableMenu)
                return false;

            Hud.ExitToTitle = !Hud.ExitToTitle;
            return false;
        }

        public void MenuMove(Direction direction, PressType type, TimeSpan time)
        {
            if (Hud == null)
                return;
            Hud.ExitToTitleMove(direction, type, time);
        }

        /// <summary>
        /// Returns an unstarted tween, so the caller has to Start it. It fades the music to zero,
        /// then stops every music instance and restores the volume captured when the tween was
        /// built, so the next track plays at the old level.
        /// </summary>
        public IBaseTween TweenFadeVolume(double seconds)
        {
            var curVolume = Game.Music.Volume;
            return Tween.Generic<double>((v) => Game.Music.Volume = v, Calc.Lerp)
                .From(Game.Music.Volume).To(0).OnFinish(() => RestoreVolume(curVolume)).Duration(seconds);
        }

        private void RestoreVolume(double volume)
        {
            Game.Music.StopAllInstances();
            Game.Music.Volume = volume;
        }

        public void AnyKey(TimeSpan time)
        {
            // Reacts only after sceneEndTime, 3.5 seconds after Finish, and never during the Fab
            // ending.
            if (finished && Time > sceneEndTime && !fabEnd)
            {
                Console.WriteLine("Level end");
                if (!fadeOut)
                {
                    Game.NextLevel(this);
                }
                else
                {
                    // A fade already under way swallows further presses, so NextLevel is requested
                    // only once.
                    if (fadeTween != null)
                        return;
                    var tween = Tween.Target(this).Ease(Brivizo.Easing.SineEase.In).Duration(0.75)
                        .ToColor(Color.TransparentBlack);
                    var tween2 = Hud == null ? null : Tween.Target(Hud).Ease(Brivizo.Easing.SineEase.In).Duration(0.75)
                        .ToColor(Color.TransparentBlack);
                    var tween3 = TweenFadeVolume(1.5);
                    // beaY goes from 0 to minus a quarter of the scaled screen height; with a
                    // 720-pixel backbuffer at scale 2 that is 720 / 2 / 4 = 90, so beaY ends at
                    // -90.
                    var tween4 = Tween.Generic<double>(v => beaY = -v, Calc.Lerp)
                        .From(0).To(GraphicsDevice.BackbufferHeight / Scale / 4).Duration(0.75);
                    // The Hud fade starts on its own and is not part of the sequence, so moving on
                    // does not wait for it; both last 0.75 seconds.
                    if (tween2 != null)
                        tween2.Start();
                    // The sequence ends when its longest part, the 1.5-second volume fade, ends,
                    // and only then is NextLevel called. The beaY tween joins only when moveBea is
                    // set.
                    fadeTween = Tween.Sequence(moveBea ? Tween.Parallel(tween, tween3, tween4) : Tween.Parallel(tween, tween3))
                        .OnFinish(t => Game.NextLevel(this)).Start();
                }
            }
        }

        
        

 



        /// <summary>
        /// Maps one JSON object to a new entity by type. Unknown types, and switches without
        /// targets, log a message and return null, which Start skips.
        /// </summary>
        public static Entity EntityFromJson(LevelScene map, ObjectJson obj, Random random = null)
        {
            Entity ent = null;
            switch (obj.EntityType)
            {
                default:
                    Console.WriteLine("Did not generate entity with ID " + obj.ID + ": unknown type " + obj.EntityType.GetName());
                    return ent;
                case EntityType.Player:
                    return new Player(map, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.Key:
                    return new Key(map, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.DoorF1:
                    // The five door types map to floor indexes 0 to 4.
                    return new Door(map, new IncrementalID(obj.ID), 0, obj.TileX, obj.TileY);
                case EntityType.DoorF2:
                    return new Door(map, new IncrementalID(obj.ID), 1, obj.TileX, obj.TileY);
                case EntityType.DoorF3:
                    return new Door(map, new IncrementalID(obj.ID), 2, obj.TileX, obj.TileY);
                case EntityType.DoorF4:
                    return new Door(map, new IncrementalID(obj.ID), 3, obj.TileX, obj.TileY);
                case EntityType.DoorF5:
                    return new Door(map, new IncrementalID(obj.ID), 4, obj.TileX, obj.TileY);
                case EntityType.HatA:
                    return new HatA(map, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.HatB:
                    return new HatB(map, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.HatC:
                    return new HatC(map, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.HatD:
                    return new HatD(map, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.GuestA:
                    // Guests and Fabs get an animation start offset between 0 and 1 second when a
                    // random source is given, so several of them do not animate in step.
                    ent = new Guest(map, new IncrementalID(obj.ID), 0, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.GuestB:
                    ent = new Guest(map, new IncrementalID(obj.ID), 1, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.GuestC:
                    ent = new Guest(map, new IncrementalID(obj.ID), 2, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.GuestD:
                    ent = new Guest(map, new IncrementalID(obj.ID), 3, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.FabNone:
                    // FabNone is built with hat -1, the value FabEnd checks to skip the hat
                    // change.
                    ent = new Fab(map, new IncrementalID(obj.ID), -1, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.FabA:
                    ent = new Fab(map, new IncrementalID(obj.ID), 0, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.FabB:
                    ent = new Fab(map, new IncrementalID(obj.ID), 1, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.FabC:
                    ent = new Fab(map, new IncrementalID(obj.ID), 2, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.FabD:
                    ent = new Fab(map, new IncrementalID(obj.ID), 3, obj.TileX, obj.TileY);
                    if (random != null)
                        ent.AnimStart = TimeSpan.FromSeconds(random.NextDouble());
                    return ent;
                case EntityType.SwitchF1:
                case EntityType.SwitchF2:
                case EntityType.SwitchF3:
                case EntityType.SwitchF4:
                case EntityType.SwitchF5:
                    // A switch is only built when the object lists targets; otherwise ent stays
                    // null.
                    if (obj.Targets != null && obj.Targets.Count > 0)
                    {
                        var state = obj.State;
                        var once = obj.SwitchOnce;
                        var sound = obj.SwitchSound;
                        // The floor comes from the enum offset to SwitchF1, so SwitchF3 gives
                        // floor 2; this holds only while SwitchF1 to SwitchF5 stay consecutive
                        // values.
                        var floor = ((int)obj.EntityType) - ((int)EntityType.SwitchF1);
                        ent = new Switch(map, new IncrementalID(obj.ID), obj.TileX, obj.TileY, floor, once, sound, obj.Targets) { State = state };
                    }
                    else
                    {
                        Console.WriteLine("Did not generate switch entity with ID " + obj.ID + ": no target detected");
                    }
                    return ent;

                //miscalaneous

                case EntityType.Guard:
                    // Guard, JailedFab, King and Queen all become Dummy entities, told apart by
                    // the index 0 to 3.
                    return new Dummy(map, 0, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.JailedFab:
                    return new Dummy(map, 1, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.King:
                    return new Dummy(map, 2, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
                case EntityType.Queen:
                    return new Dummy(map, 3, new IncrementalID(obj.ID), obj.TileX, obj.TileY);
            }
        }

        /// <summary>
        /// Creates the entity and particle lists, builds entities from the level objects in order,
        /// binds the player and starts the fade-in. Update, Render and input all read these lists,
        /// so they depend on this running first.
        /// </summary>
        public override void Start(TimeSpan time)
        {
            base.Start(time);
            if (Hud != null)
            {
                Hud.FloorNumber = floorNumber;
                Hud.MapNumber = mapNumber;
            }
            startTime = time;
            Entities = new List<Entity>();
            particles = new List<Particle>();
            var objects = level.GetObjects();
            for (int i = 0; i < objects.Count; i++ )
            {
                var obj = objects[i];
                var ent = EntityFromJson(this, obj, Random);
                // The possessed flag from the map is copied onto the entity only when one was
                // built.
                if (obj.Possessed && ent != null)
                {
                    ent.Possessed = true;
                }
                if (ent != null)
                    AddEntity(ent);
            }
            SetPlayer();
            enemyTurn = false;
            playerTurn = true;
            StartEffects();
        }

        /// <summary>
        /// Adapts the entity event signature to PlayerMoved.
        /// </summary>
        private void _PlayerMoved(Entity p)
        {
            PlayerMoved();
        }

        /// <summary>
        /// Binds the last Player in the list; the handler is removed from the previous player
        /// first, so PlayerMoved never fires twice for one stop.
        /// </summary>
        public void SetPlayer()
        {
            foreach (var ent in Entities)
            {
                if (ent is Player)
                {
                    if (player != null)
                        player.OnStoppedMoving -= _PlayerMoved;
                    player = (Player)ent;
                    player.OnStoppedMoving += _PlayerMoved;
                    
                }
            }
        }

        /// <summary>
        /// Tweens Hud and scene from black to white over 0.33 seconds; started becomes true only
        /// when the scene tween ends, and Move ignores input until then.
        /// </summary>
        public void StartEffects()
        {
            if (Hud != null)
            {
                Tween.Target(Hud).Ease(Brivizo.Easing.SineEase.In).Duration(0.33)
                    .FromColor(Color.Black).ToColor(Color.White).Start();
            }
            Tween.Target(this).Ease(Brivizo.Easing.SineEase.In).Duration(0.33)
                .FromColor(Color.Black).ToColor(Color.White).OnFinish(t => started = true).Start();
        }

        /// <summary>
        /// After switching the tile, MovedToTile runs again for every entity standing on it, so
        /// push, water, sound and music effects of the new tile apply at once.
        /// </summary>
        public void SwitchTile(Point pos, Boolean state)
        {
            level.SwitchTile(pos, state);
            foreach (var e in Entities)
            {
                if (e.TileX == pos.X && e.TileY == pos.Y)
                {
                    MovedToTile(e, pos.X, pos.Y);
                }
            }
        }

        /// <summary>
        /// Applies tile effects when an entity lands: a push tile that affects this entity's type
        /// takes its footing and stops it, so PlayerMoved or stage 2 slides it later. Water sets or
        /// clears the water flag and colour, a sound tile plays once and a music tile starts
        /// looping music that undo snapshots record.
        /// </summary>
        public void MovedToTile(Entity src, int x, int y)
        {
            var tileDef = level.GetPushTileDef(x, y);
            if (tileDef != null && tileDef.PushDirection != Direction.DirNone)
            {
                if (tileDef.PushWhich.IsAssignableFrom(src.GetType()))
                {
                    src.HasFooting = false;
                    if (src.Moving)
                        src.StopMoving();
                }
            }
            tileDef = level.GetWaterTileDef(x, y);
            if (tileDef != null)
            {
                src.InWater = true;
                src.WaterColor = tileDef.WaterColor;
            }
            else
                src.InWater = false;
            tileDef = level.GetSoundTileDef(x, y);
            if (tileDef != null)
                Game.PlaySound(tileDef.PlaySound, false);
            tileDef = level.GetMusicTileDef(x, y);
            if (tileDef != null)
            {
                Game.PlayMusic(tileDef.PlayMusic, true);
                currentMusic = tileDef.PlayMusic;
                loopCurrentMusic = true;
            }
        }

        public void StartMoveToTile(Entity src, int x, int y)
        {
        }

        /// <summary>
        /// Only sets the water flag; leaving water is left to CheckWaterExit and MovedToTile.
        /// </summary>
        public void CheckWaterEnter(Entity src, int x, int y)
        {
            var tileDef = level.GetWaterTileDef(x, y);
            if (tileDef != null)
            {
                src.InWater = true;
                src.WaterColor = tileDef.WaterColor;
            }
        }

        public void CheckWaterExit(Entity src, int x, int y)
        {
            var tileDef = level.GetWaterTileDef(x, y);
            if (tileDef == null)
                src.InWater = false;
        }

        /// <summary>
        /// The short overload always lets entities on the target tile react through PreEntMoveOn,
        /// so it is a query with side effects.
        /// </summary>
        public bool CanMoveTo(Entity src, int x, int y, bool voluntary = false)
        {
            return CanMoveTo(src, x, y, voluntary, true);
        }

        /// <summary>
        /// Checks in order: level passability, then push tiles (non-players of the matching type
        /// are refused only for voluntary moves), then block tiles for matching types, then every
        /// entity on the tile, any of which can refuse. Only when the move is allowed and
        /// pickUpItems is set does each entity there get PreEntMoveOn.
        /// </summary>
        public bool CanMoveTo(Entity src, int x, int y, bool voluntary, bool pickUpItems)
        {

            if (!level.CanPass(x, y))
                return false;
            var tileDef = level.GetPushTileDef(x, y);
            if (tileDef != null && tileDef.PushDirection != Direction.DirNone)
            {
                if (!src.IsPlayer)
                if (tileDef.PushWhich.IsAssignableFrom(src.GetType()))
                {
                    if (voluntary)
                        return false;
                }
            }
            tileDef = level.GetBlockTileDef(x, y);
            if (tileDef != null && tileDef.Blocks)
            {
                if (tileDef.BlockWhich.IsAssignableFrom(src.GetType()))
                {
                    return false;
                }
            }
            var canMove = true;
            // Every entity on the tile is asked, rather than stopping at the first refusal, and
            // one refusal is enough to block.
            for (int i = Entities.Count - 1; i >= 0; i--)
            {
                var e = Entities[i];
                if (e.TileX == x && e.TileY == y)
                {
                    if (!e.CanPass(src))
                        canMove = false;
                }
            }
            // Move and Traversable pass false here so their checks trigger nothing; Move calls
            // PreEntMoveOn itself after saving the undo state.
            if (pickUpItems)
            {
                if (canMove)
                {
                    for (int i = this.Entities.Count - 1; i >= 0; i--)
                    {
                        var e = Entities[i];
                        if (e.TileX == x && e.TileY == y)
                        {
                            e.PreEntMoveOn(src);
                        }
                    }
                }
            }
            return canMove;
        }

        /// <summary>
        /// Runs whenever the player stops moving. It closes the viewport if the level is finished,
        /// handles reset tiles and sliding, and otherwise starts the enemy turn.
        /// </summary>
        public virtual void PlayerMoved()
        {
            // Horizontally the black rectangle opens from the centre to the full width over a
            // third of the end span; vertically it grows from one pixel to the full height over
            // the whole span. With the 3.5-second span the width finishes after about 1.17
            // seconds.
            if (finished)
            {
                //end player thing
                player.SwitchAnimation("stand");
                player.Facing = Direction.DirDown;
                fadeViewport = true;
                var tween1 = Tween.Generic<Point>(v => viewport = new Rectangle(v.X, viewport.Top, v.Y, viewport.Height), (v1, v2, alpha) => new Point((int)Calc.Lerp(v1.X, v2.X, alpha), (int)Calc.Lerp(v1.Y, v2.Y, alpha))).
                    Duration((sceneEndTime - finishedTime).Divide(3)).From(new Point(GraphicsDevice.BackbufferWidth / Scale / 2, 0)).
                    To(new Point(0, GraphicsDevice.BackbufferWidth / Scale));

                var tween2 = Tween.Generic<Point>(v => viewport = new Rectangle(viewport.Left, v.X, viewport.Width, v.Y), (v1, v2, alpha) => new Point((int)Calc.Lerp(v1.X, v2.X, alpha), (int)Calc.Lerp(v1.Y, v2.Y, alpha))).
                    Duration(sceneEndTime - finishedTime).
                    Ease(Brivizo.Easing.CircleEase.In).From(new Point(GraphicsDevice.BackbufferHeight / Scale / 2, 1)).To(new Point(0, GraphicsDevice.BackbufferHeight / Scale));

                IBaseTween tween = Tween.Parallel(tween1, tween2);
                tween.Start();
                //end player thing
            }
            // A reset tile hands control to Game.Reset and skips the enemy turn.
            var resetTile = level.GetResetTileDef(player.TileX, player.TileY);
            if (resetTile != null)
            {
                Game.Reset(this, Time, resetTile.ResetSound);
                return;
            }
            // No footing means MovedToTile found a push tile. The player slides if the tile
            // affects its type; if the slide does not start, footing returns and the enemy turn
            // runs, while a started slide ends in another stop event that calls this method again.
            if (!player.HasFooting)
            {
                var tileDef = level.GetPushTileDef(player.TileX, player.TileY);
                if (tileDef != null)
                {
                    if (tileDef.PushWhich.IsAssignableFrom(player.GetType()))
                    {
                        player.Slide(tileDef.PushDirection);
                        if (!player.Moving)
                        {
                            player.HasFooting = true;
                            EnemyTakeTurn();
                        }
                    }
                    else
                    {
                        player.HasFooting = true;
                        EnemyTakeTurn();
                    }
                }
                else
                {
                    player.HasFooting = true;
                    EnemyTakeTurn();
                }
            }
            else
            {
                EnemyTakeTurn();
            }
        }

        /// <summary>
        /// EnemyTakeTurn returns early until Time reaches PauseEnd, which keeps the turn machine
        /// waiting.
        /// </summary>
        public void Pause(TimeSpan duration)
        {
            Paused = true;
            PauseStart = Time;
            PauseEnd = PauseStart + duration;
        }

        /// <summary>
        /// turnStage -1 makes the next EnemyTakeTurn take a new snapshot, and entityIndex starts
        /// from the top.
        /// </summary>
        public void StartEnemyTurn()
        {
            enemyTurn = true;
            turnStage = -1;
            entityIndex = 0;
        }

        /// <summary>
        /// Finish works with or without a Hud. Key presses are
        /// accepted 3.5 seconds after finishing.
        /// </summary>
        public void Finish(bool fadeOut, bool moveBea)
        {
            // The diagram and exit prompt are closed, so neither covers the end of the level.
            if (Hud != null)
                Hud.ShowDiagram = false;
            this.fadeOut = fadeOut;
            this.moveBea = moveBea;
            finished = true;
            if (Hud != null)
                Hud.ExitToTitle = false;
            
            finishedTime = Time;
            sceneEndTime = Time + TimeSpan.FromSeconds(3.5);
            // The next level is unlocked on every finish, including ones reached through Skip or
            // the Fab ending.
            Game.UnlockNextLevel();
            if (playMusic)
            {
                // Victory music does not loop and is recorded like tile music.
                Game.PlayMusic("victory", false);
                currentMusic = "victory";
                loopCurrentMusic = false;
            }
            
        }

        /// <summary>
        /// Starts the Fab ending for the given Fab. Hat -1 only sets the flags, so Fab leaves
        /// unchanged; otherwise Fab gains a hat, is freed and locked, takes the key and moves at
        /// speed 2. Reaching hat 4 starts the final ending instead of the walk to the door.
        /// </summary>
        public void FabEnd(Fab fab)
        {
            if (fab == null)
                return;
            fabEnd = true;
            this.fab = fab;
            if (fab.Hat == -1)
                return;
            fab.Hat++;
            fab.Possessed = false;
            AddParticle(new ExplosionEmitter(this, TimeSpan.FromSeconds(0.3), fab.TileX, fab.TileY - 0.4, 0.15, 0.15));
            fab.HatColor = fab.Color;
            fab.Locked = true;
            fab.HasKey = true;
            fab.Speed = 2;
            if (fab.Hat == 4)
            {
                // KO counters and stars of every entity are removed before the final scene.
                foreach (var e in Entities)
                {
                    if (e.KoCount != null)
                        RemoveParticle(e.KoCount);
                    if (e.KoStars != null)
                        RemoveParticle(e.KoStars);
                }
                fab.PrepDeathAnim();
                // trueEnd makes EnemyTakeTurn return at once, so Fab never walks a path in this
                // ending.
                trueEnd = true;
                // A free camera placed at the player's current view pans to Fab over 1.2 seconds,
                // waits 0.25 seconds and then plays the death animation; Render follows it through
                // CameraTarget.
                CameraTarget = new FreeCamTarget() { X = player.TileX + player.OffsetX, Y = player.TileY + player.OffsetY };
                Tween.Target(CameraTarget)
                    .ToPos(fab.TileX, fab.TileY).Duration(1.2).Ease(Brivizo.Easing.QuadraticEase.InOut)
                    .OnFinish(t =>
                    {
                        Tween.Pause(0.25).OnFinish(() =>
                            {
                                fab.PlayDeathAnim();
                            })
                        .Start();
                    }).Start();
                TweenFadeVolume(0.66).Start();
                Hud.Congrats = FinalBossCongrats;
            }
        }

        /// <summary>
        /// Resumable enemy turn: Update calls it every frame while enemyTurn is set and nothing is
        /// acting, and each call picks up at turnStage and entityIndex. Any early return leaves
        /// enemyTurn set, so the next call continues.
        /// </summary>
        public void EnemyTakeTurn()
        {
            
            if (finished || NextScene)
                return;
            // A pause keeps the turn waiting until Time reaches PauseEnd, then clears itself and
            // carries on.
            if (Paused)
            {
                if (Time < PauseEnd)
                    return;
                Paused = false;
            }
            // In the Fab ending the normal stages are replaced by moving Fab one path tile per
            // call once Fab has stopped.
            if (fabEnd)
            {
                if (trueEnd)
                    return;
                // The first call pauses one second, finds the first door in the entity list and
                // plans a path to it.
                if (fabPath == null)
                {
                    Pause(TimeSpan.FromSeconds(1));
                    Door door = null;
                    foreach (var e in Entities)
                    {
                        if (e is Door)
                        {
                            door = e as Door;
                            if (door != null)
                                break;
                        }
                    }
                    // Without a door the level finishes with a fade and no walk-off; clearing
                    // fabEnd lets AnyKey and Update treat it as a normal finish.
                    if (door == null)
                    {
                        if (fab != null && fab.KoStars != null)
                        {
                            RemoveParticle(fab.KoStars);
                            fab.KoStars = null;
                        }
                        Finish(true, false);
                        fabEnd = false;
                        return;
                    }
                    // A* runs from Fab's tile to the door's tile, with this scene answering the
                    // grid queries.
                    var aStar = new AStar(new GridNode(fab.TileX, fab.TileY, this), new GridNode(door.TileX, door.TileY, this));
                    var path = aStar.Run(1000);
                    // With no path, Fab is removed and the door opened directly.
                    if (path == null || path.Count == 0)
                    {
                        if (fab != null && fab.KoStars != null)
                        {
                            RemoveParticle(fab.KoStars);
                            fab.KoStars = null;
                        }
                        fabEnd = false;
                        RemoveEntity(fab);
                        door.Open();
                        return;
                    }
                    fabPath = path.Select(n => new Point(((GridNode)n).X, ((GridNode)n).Y)).ToList();
                }
                else
                {
                    // A new step starts only after Fab has stopped. On the first such call,
                    // leftover KO stars are removed and a 0.2-second pause inserted before any
                    // step.
                    if (!fab.Moving)
                    {
                        if (fab.KoStars != null)
                        {
                            RemoveParticle(fab.KoStars);
                            fab.KoStars = null;
                            Pause(TimeSpan.FromSeconds(0.2));
                            return;
                        }
                        // With the path used up, Fab leaves and fabEnd clears; since enemyTurn is
                        // still set, the next call runs the normal stages and hands the turn back.
                        if (fabPath.Count == 0)
                        {
                            fabEnd = false;
                            RemoveEntity(fab);
                            return;
                        }
                        var node = fabPath[0];
                        fabPath.RemoveAt(0);
                        fab.MoveTo(node.X, node.Y);
                    }
                }
                return;
            }
            // A fresh snapshot is taken only at the start of a turn, not on calls that resume a
            // paused stage.
            if (turnStage == -1)
            {
                turnEntities.Clear();
                turnEntities.AddRange(Entities);
                turnStage = 0;
                entityIndex = 0;
            }
            if (turnStage == 0)
            {
                //Reset kos
                while (entityIndex < turnEntities.Count)
                {
                    var ent = turnEntities[entityIndex];
                    entityIndex++;
                    // Each stage walks a snapshot of the entity list, so entities added or removed
                    // during a guest action do not shift the loop; when a guest pauses the turn it
                    // is dropped from the snapshot and the walk goes on from the entry after it,
                    // which means a guest that has already run will not run twice after the pause
                    // ends.
                    if (ent is Guest)
                    {
                        var guest = (Guest)ent;
                        guest.ReduceKoCounter();
                        if (Paused)
                        {
                            turnEntities.Remove(guest);
                            entityIndex--;
                            // The player is set back to standing while the turn waits, so a walk
                            // animation does not keep playing.
                            if (player.CurAnim == "walk")
                                player.CurAnim = "stand";
                            return;
                        }
                    }
                }
                // Stage 1 uses a new snapshot, so entities added or removed during stage 0 are
                // taken into account.
                turnEntities.Clear();
                turnEntities.AddRange(Entities);
                turnStage = 1;
                entityIndex = 0;
            }
            // Stage 1 gives every guest in the snapshot its turn; a pause removes that guest from
            // the snapshot, the same way stage 0 does.
            if (turnStage == 1)
            {
                //Guest take turn
                while (entityIndex < turnEntities.Count)
                {
                    var ent = turnEntities[entityIndex];
                    entityIndex++;
                    if (ent is Guest)
                    {
                        var guest = (Guest)ent;
                        guest.TakeTurn();
                        if (Paused)
                        {
                            turnEntities.Remove(guest);
                            entityIndex--;
                            if (player.CurAnim == "walk")
                                player.CurAnim = "stand";
                            return;
                        }
                    }
                }
                turnStage = 2;
                entityIndex = 0;
                // Cleared before stage 2 collects the entities that sliding guests report.
                unlockedEntities.Clear();
            }
            // Stage 2 walks the live Entities list. entityIndex moves on only after a guest has
            // settled, so a sliding guest is looked at again on later calls until it stops;
            // RemoveEntity lowers entityIndex when an earlier entity goes away.
            if (turnStage == 2)
            {
                //Reset footings
                while (entityIndex < Entities.Count)
                {
                    var ent = Entities[entityIndex];
                    if (ent is Guest)
                    {
                        var guest = (Guest)ent;
                        if (!guest.HasFooting)
                        {
                            if (!guest.Moving)
                            {
                                var tileDef = level.GetPushTileDef(guest.TileX, guest.TileY);
                                if (tileDef != null)
                                {
                                    if (tileDef.PushWhich.IsAssignableFrom(guest.GetType()))
                                    {
                                        // Entities reported by the slide are gathered for stage 3
                                        // without duplicates.
                                        var ents = guest.Slide(tileDef.PushDirection);
                                        foreach (var e in ents)
                                        {
                                            if (!unlockedEntities.Contains(e))
                                                unlockedEntities.Add(e);
                                        }
                                    }
                                    else
                                    {
                                        guest.HasFooting = true;
                                    }
                                }
                                else
                                {
                                    guest.HasFooting = true;
                                }
                            }
                            // The turn waits while the guest slides; Update calls again once
                            // nothing is acting.
                            if (guest.Moving)
                            {
                                if (player.CurAnim == "walk")
                                    player.CurAnim = "stand";
                                return;
                            }
                            // Once settled, the guest punches its targets.
                            guest.PunchTargets();
                        }
                    }
                    entityIndex++;
                }
                turnStage = 3;
                entityIndex = 0;
            }

            // Unlike stages 0 and 1, a pause here does not remove the guest from the list,
            // because entityIndex has already moved past it.
            if (turnStage == 3)
            {
                while (entityIndex < unlockedEntities.Count)
                {
                    var ent = unlockedEntities[entityIndex];
                    entityIndex++;
                    if (ent is Guest)
                    {
                        var guest = (Guest)ent;
                        guest.TakeTurn();
                        if (Paused)
                        {
                            if (player.CurAnim == "walk")
                                player.CurAnim = "stand";
                            return;
                        }
                    }
                }
                // Stage 4 is the end mark: later calls in the same turn skip every stage and fall
                // through.
                turnStage = 4;
                entityIndex = 0;
            }
            // Control returns to the player; Update then sets waitingForInput once nothing is
            // acting.
            if (!fabEnd)
            {
                enemyTurn = false;
                playerTurn = true;
            }
            
        }


        /// <summary>
        /// During an enemy turn, removing an entity that sits before entityIndex shifts the index
        /// back by one. With Entities A, B, C and entityIndex 2 pointing at C, removing A leaves
        /// index 1, still at C.
        /// </summary>
        public void RemoveEntity(Entity ent)
        {
            if (enemyTurn)
            {
                var index = Entities.IndexOf(ent);
                if (index > -1 && index < entityIndex)
                {
                    entityIndex--;
                }
                if (entityIndex < 0)
                    entityIndex = 0;
            }
            Entities.Remove(ent);
            level.RemoveEntity(ent);
        }

        /// <summary>
        /// Entities are tracked both here and in the level, so additions and removals always go
        /// through these methods.
        /// </summary>
        public void AddEntity(Entity ent)
        {
            Entities.Add(ent);
            level.AddEntity(ent);
        }

        public void AddParticle(Particle part)
        {
            particles.Add(part);
            level.AddParticle(part);
        }

        public void RemoveParticle(Particle part)
        {
            particles.Remove(part);
            level.RemoveParticle(part);
        }

        /// <summary>
        /// Handles a direction press: with the exit prompt open it moves the menu; otherwise it
        /// steps the player if the target tile allows it, or else turns the player and tries a hat
        /// push on the entity in front.
        /// </summary>
        public void Move(Direction direction, PressType type, TimeSpan time)
        {
            if (!started)
                return;
            if (fabEnd)
                return;
            if (Hud != null && Hud.ExitToTitle && !DisableMenu)
            {
                MenuMove(direction, type, time);
                return;
            }
            // While waiting for input any direction is buffered; during a move only the direction
            // the player faces is, so holding that key keeps walking when Update replays it.
            if (direction != Direction.DirNone)
            {
                if (waitingForInput == true)
                    moveDir = direction;
                else if (direction == player.Facing)
                    moveDir = direction;
            }
            if (!waitingForInput || enemyTurn || NextScene || finished)
                return;
            var xCheck = player.TileX;
            var yCheck = player.TileY;
            if (direction == Direction.DirDown)
                yCheck++;
            else if (direction == Direction.DirUp)
                yCheck--;
            else if (direction == Direction.DirLeft)
                xCheck--;
            else if (direction == Direction.DirRight)
                xCheck++;
            // The check passes voluntary true and no pickups, so entities are not touched until
            // the undo snapshot below is taken.
            if (CanMoveTo(player, xCheck, yCheck, true, false))
            {
                // At most one snapshot is made per step, taken only when an entity on the target
                // tile asks for one, and taken before PreEntMoveOn changes anything.
                for (int i = Entities.Count - 1; i >= 0; i--)
                {
                    var e = Entities[i];
                    if (e.TileX == xCheck && e.TileY == yCheck)
                    {
                        if (e.CreatesUndoIfMovedOnto(player))
                        {
                            AddUndoState();
                            break;
                        }
                    }
                }

                for (int i = Entities.Count - 1; i >= 0; i--)
                {
                    var e = Entities[i];
                    if (e.TileX == xCheck && e.TileY == yCheck)
                    {
                        e.PreEntMoveOn(player);
                    }
                }

                // After the step starts, input closes and the enemy turn begins; the stop event
                // later calls PlayerMoved.
                player.Time = time;
                player.Move(direction, 1);
                waitingForInput = false;
                StartEnemyTurn();
            }
            else
            {
                // A blocked step still turns the player. An entity in front wearing the same hat
                // as the player (hat above -1) that is not KO and not locked can be pushed.
                player.Facing = direction;
                for (int i = 0; i < Entities.Count; i++)
                {
                    var ent = Entities[i];
                    if (ent.TileX == xCheck && ent.TileY == yCheck && ent.Hat == player.Hat && player.Hat > -1 && !ent.Ko && !ent.Locked)
                    {
                        // An unpossessed entity is saved for undo, sent moving in the pressed
                        // direction, and the player loses the hat with a small explosion.
                        if (!ent.Possessed)
                        {
                            AddUndoState();
                            ent.Move(direction, 5);
                            player.Hat = -1;
                            player.HatTexture = null;
                            AddParticle(new ExplosionEmitter(this, TimeSpan.FromSeconds(0.3), player.TileX, player.TileY - 0.4, 0.15, 0.15));

                        }
                        else
                        {
                            // A possessed entity does not move; the turn only pauses 0.3 seconds.
                            Pause(TimeSpan.FromSeconds(0.3));
                        }
                        StartEnemyTurn();
                        Game.PlaySound("moveplz2", true);
                    }
                }
            }
            
        }
        /// <summary>
        /// Per frame: updates entities and particles, advances the turn when nothing is acting and
        /// replays a buffered move.
        /// </summary>
        public override void Update(TimeSpan time)
        {
            base.Update(time);
            Time = time;
            // After the end time the Hud shows its prompt, and with moveBea the player walks
            // upward.
            if (finished && Time >= sceneEndTime && !fabEnd)
            {
                if (Hud != null)
                    Hud.PressAnyKey = true;
                if (moveBea)
                {
                    player.CurAnim = "walk";
                    player.Facing = Direction.DirUp;
                }
            }
            if (waitingForInput && player.CurAnim == "walk" && player.IsPlayer)
            {
                player.CurAnim = "stand";
            }
            // One acting entity is enough to hold the turn machine for the whole frame.
            bool acting = false;
            for (int i = 0; i < Entities.Count; i++)
            {
                Entity ent = Entities[i];
                ent.Time = time;
                ent.Update();
                if (ent.Acting)
                    acting = true;
            }
            // Walking backward lets dead particles be removed by index without skipping the next
            // one.
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var part = particles[i];
                part.Time = time;
                part.Update();
                if (part.Dead)
                {
                    particles.RemoveAt(i);
                    level.RemoveParticle(part);
                }
            }

            // With nothing acting, an enemy turn advances one step, or a pending player turn opens
            // input.
            if (!acting)
            {
                if (enemyTurn)
                    EnemyTakeTurn();
                else if (playerTurn)
                {
                    playerTurn = false;
                    waitingForInput = true;
                }
            }

            // A move buffered by Move is replayed as a hold press using the player's last press
            // time, then the player is updated again with the current time.
            if (waitingForInput)
            {
                if (moveDir != Direction.DirNone)
                {

                    Move(moveDir, PressType.Hold, player.LastTime);
                    player.Update();
                    player.Time = time;
                    player.Update();

                }
            }
            moveDir = Direction.DirNone;
            
        }

        public bool Finished
        {
            get
            {
                return finished;
            }
            set
            {
                finished = value;
            }
        }
        /// <summary>
        /// Centres the level on CameraTarget, or on the player when it is null, and then draws
        /// overlays in order: color wipe, white fill, closing viewport with the player on top, and
        /// the undo pixel effect.
        /// </summary>
        public override void Render(Brivizo.SpriteBatch batch, TimeSpan time)
        {
            base.Render(batch, time);
            
            GraphicsDevice.Clear(new Brivizo.Color(0, 0, 0, 255));
            if (CameraTarget != null)
            {
                var offset = CameraTarget.CameraOffset;
                level.SetOffset(offset.X, offset.Y);
            }
            else
            {
                level.SetOffset(player.TileX + player.OffsetX, player.TileY + player.OffsetY);
            }
            level.Render(batch, time);

            if (colorWipe != null)
            {
                batch.Begin(BatchSortMode.Deferred);
                colorWipe.Draw(batch, Brivizo.Platform.Time);
                batch.End();
                // When the wipe is done the white-out starts once; the whiteOut flag stops it from
                // starting again each frame.
                if (colorWipe.Done && !whiteOut)
                    WhiteOut();
            }
            if (whiteOut)
            {
                batch.Begin(BatchSortMode.Deferred);
                batch.DrawRectangle(new RectangleF(0, 0, GraphicsDevice.BackbufferWidth / Scale, GraphicsDevice.BackbufferHeight / Scale), Color.White * whiteAlpha);
                batch.End();
            }
            if (fadeViewport)
            {
                batch.Begin(BatchSortMode.Deferred);
                batch.DrawRectangle(viewport, Color.Black);
                level.RenderEntity(player, batch, 0, 0, 0, 0, (int)beaY);
                batch.End();
            }
            
            // The effect runs only while the undo tween is active and the scaled size still rounds
            // differently. With defaultScale 2, undoScale 1.2 gives ceiling 2.4 = 3, not 2, so the
            // frame is pixelated; at 1.0 the ceiling is 2 and it stops.
            var tiny = (undoTween != null && undoTween.State != TweenState.Completed && Calc.Ceiling(undoScale * defaultScale) != defaultScale);
            if (tiny)
            {
                ResizeScaleTarget();
                // The factor is at least 2: undoScale 3.4 gives 4, so the frame is drawn at a
                // quarter size into the top-left of scaleTarget and stretched back over the whole
                // target, which makes the blocky look.
                var scale = Math.Max(2, Calc.Ceiling(undoScale));
                var src2 = new RectangleF(0, 0, scaleTarget.Width / scale, scaleTarget.Height / scale);
                using (var state = GraphicsDevice.SetRenderTarget(scaleTarget, true))
                {
                    batch.Begin(BatchSortMode.Deferred);
                    batch.Draw(state.RenderTarget, src2, Brivizo.Color.White);
                    batch.End();
                }
                batch.Begin(BatchSortMode.Deferred);
                batch.DrawSrc(scaleTarget, src2, new RectangleF(0, 0, GraphicsDevice.RenderTarget.Width, GraphicsDevice.RenderTarget.Height), Color.White);
                batch.End();
            }
        }

        /// <summary>
        /// Recreates the shared target when it is missing or its size differs from the current
        /// render target, disposing the old one first.
        /// </summary>
        private static void ResizeScaleTarget()
        {
            if (scaleTarget == null || scaleTarget.Width != GraphicsDevice.Current.RenderTarget.Width ||
                scaleTarget.Height != GraphicsDevice.Current.RenderTarget.Height)
            {
                if (scaleTarget != null)
                    scaleTarget.Dispose();
                scaleTarget = new RenderTarget(GraphicsDevice.Current.RenderTarget.Width, GraphicsDevice.Current.RenderTarget.Height, false);
            }
        }

        /// <summary>
        /// Fades a white cover to full over 1.5 seconds and then calls SwitchTiles. Reached from
        /// Render when the color wipe ends.
        /// </summary>
        public void WhiteOut()
        {
            whiteOut = true;
            Tween.Generic<double>(() => whiteAlpha, v => whiteAlpha = v, Calc.Lerp)
                .To(1).Duration(1.5).Ease(Brivizo.Easing.SineEase.InOut).OnFinish(SwitchTiles).Start();
        }

        /// <summary>
        /// Plays a sound, swaps the tiles in a fixed region, moves floor-skinned entities to theme
        /// 0 and frees possessed entities with white colours. After a one-second hold the white
        /// fades out over 0.33 seconds and the level finishes; fabEnd is cleared first so AnyKey
        /// can move on.
        /// </summary>
        public void SwitchTiles()
        {
            Game.PlaySound("zing");
            level.SwitchTiles(new Rectangle(0, 20, 16, 10), -600);
            foreach (var e in Entities)
            {
                if (e.FloorSkinned)
                {
                    e.SwitchFloorTheme(0);
                }
                if (e.Possessed)
                {
                    e.Possessed = false;
                    e.Color = Color.White;
                    e.HatColor = Color.White;
                }
            }
            colorWipe = null;
            Tween.Sequence(Tween.Pause(1), Tween.Generic<double>(() => whiteAlpha, v => whiteAlpha = v, Calc.Lerp)
                .To(0).Duration(0.33).Ease(Brivizo.Easing.CircleEase.In)).OnFinish(t => 
                    {
                        fabEnd = false;
                        Finish(true, false);
                    }).Start();
        }

        /// <summary>
        /// Pans the camera back to the player over 1.2 seconds, then returns control of the camera
        /// to the player and starts the color wipe, whose end leads to WhiteOut and then
        /// SwitchTiles.
        /// </summary>
        public void PanBackToBea()
        {
            Tween.Target(CameraTarget)
                .ToPos(player.TileX + player.OffsetX, player.TileY + player.OffsetY).Duration(1.2).Ease(Brivizo.Easing.QuadraticEase.InOut)
                .OnFinish(t => 
                { 
                    CameraTarget = null;
                    ColorWipe();
                }).Start();
        }

        public void ColorWipe()
        {
            // The wipe covers the scaled backbuffer and starts at the platform's current time, the
            // same clock Render passes to Draw.
            colorWipe = new ColorWipe(Content, GraphicsDevice.BackbufferWidth / Scale, GraphicsDevice.BackbufferHeight / Scale);
            colorWipe.Begin(Brivizo.Platform.Time);
            Game.PlaySound("colorfall", false);
        }

        /// <summary>
        /// No node is out of bounds here; only Traversable can reject a tile.
        /// </summary>
        public bool OutOfBounds(GridNode node)
        {
            return false;
        }

        /// <summary>
        /// Switch tiles are closed to Fab's path, and every other tile is judged by CanMoveTo as a
        /// voluntary Fab move without pickups, so planning triggers no entity effects.
        /// </summary>
        public bool Traversable(GridNode node)
        {
            foreach (var e in Entities)
            {
                if (e.TileX == node.X && e.TileY == node.Y && e != fab && e is Switch)
                    return false;
            }
            return CanMoveTo(fab, node.X, node.Y, true, false);
        }

        /// <summary>
        /// Only the same tile or its four orthogonal neighbours count as reachable: from (3,4),
        /// (4,4) is reachable and (4,5) is not.
        /// </summary>
        public bool Reachable(GridNode node, Point from)
        {
            return (Math.Abs(node.X - from.X) <= 1 && node.Y == from.Y) || (Math.Abs(node.Y - from.Y) <= 1 && node.X == from.X);
        }

        public Level Level
        {
            get { return level; }
        }
    }
}
