/*
 * Builds the game's sprite animations once at startup from sprite-sheet textures and a packed
 * cursor atlas, and exposes them as static properties for the rest of the game. Initialize loads
 * each texture through the ContentManager, describes each animation as per-direction lists of
 * AnimFrame grid cells, and groups those animations by name in AnimationCollection objects. Some
 * sets are derived by cloning an already built collection onto a different texture, so the build
 * order inside Initialize matters. AnimFrame records a cell position, cell size and display time,
 * and SetTexture turns those into a SubTexture rectangle. GetDuration totals frame times for
 * collections that are given a fixed length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;

namespace LD32
{
    public static class Animations
    {
        /// <summary>
        /// Four explosion variants, one per row of the explosion sheet; each collection's Duration
        /// is the sum of its frame times.
        /// </summary>
        public static List<AnimationCollection> Explosions { get; private set; }
        /// <summary>
        /// Countdown digits keyed "8" down to "1", one static frame each.
        /// </summary>
        public static AnimationCollection KoCount { get; private set; }
        public static AnimationCollection KoStars { get; private set; }
        public static AnimationCollection Punch { get; private set; }
        /// <summary>
        /// Four single-frame hat collections, taken from columns 0 to 3 of row 0 of the hats sheet
        /// in that order.
        /// </summary>
        public static List<AnimationCollection> HatItemAnims { get; set; }
        public static List<AnimationCollection> DoorAnims { get; private set; }
        public static AnimationCollection KeyAnims { get; private set; }
        public static AnimationCollection GuestAnims { get; private set; }
        /// <summary>
        /// Four hat overlays for guests, one per column 0 to 3 of the guest sheet, with stand,
        /// angry, hurt and ko states.
        /// </summary>
        public static List<AnimationCollection> GuestHatAnims { get; set; }
        public static AnimationCollection PlayerAnims { get; private set; }
        /// <summary>
        /// Copies of the player collection, each rebound to one of the player_0 to player_3
        /// textures.
        /// </summary>
        public static List<AnimationCollection> HatAnims { get; set; }
        public static List<AnimationCollection> SwitchAnims { get; set; }
        /// <summary>
        /// Clones of GuestHatAnims rebound to the fab texture, with their frame rows left
        /// unchanged.
        /// </summary>
        public static List<AnimationCollection> FabHatAnims { get; set; }
        /// <summary>
        /// A second set of GuestHatAnims clones on the fab texture whose frames are moved three
        /// rows further down the sheet.
        /// </summary>
        public static List<AnimationCollection> FabDecalAnims { get; set; }
        public static AnimationCollection FabSplodeAnims { get; set; }
        public static AnimationCollection GuardAnims { get; set; }
        public static AnimationCollection JailedFabAnims { get; set; }
        public static AnimationCollection KingAnims { get; set; }
        public static AnimationCollection QueenAnims { get; set; }
        public static AnimationCollection MysteryAnims { get; set; }
        /// <summary>
        /// Loaded as a packed atlas rather than built from grid frames like the other properties.
        /// </summary>
        public static PackedAnimationAtlas Cursor { get; set; }
        /// <summary>
        /// Must run before any of these properties is read, since they stay null until it assigns
        /// them; calling it again replaces every set with newly built instances. GuestHatAnims and
        /// the player collection are built before the steps that clone them.
        /// </summary>
        public static void Initialize(ContentManager content)
        {
            Cursor = content.Load<PackedAnimationAtlas>("cursor");
            // Only the atlas's "default" animation has PlayThrough switched on.
            Cursor.Animations["default"].PlayThrough = true;

            var mystery = content.LoadTexture("mystery.png");
            MysteryAnims = new AnimationCollection();
            var mysteryStand = new Animation(mystery);
            // A frame's x and y are a column and row in the sheet grid, not pixels; here the
            // single 0.1 second frame is cell (0, 0).
            mysteryStand.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 0) };
            MysteryAnims.AddAnimation("stand", mysteryStand);
            var royalty = content.LoadTexture("royalty.png");
            KingAnims = new AnimationCollection();
            var kingStand = new Animation(royalty);
            // King and queen share one sheet: the king uses columns 0 to 3 of row 0 and the queen
            // the same columns of row 1, each frame shown 0.1 seconds.
            kingStand.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 0), new AnimFrame(0.1, 1, 0), new AnimFrame(0.1, 2, 0), new AnimFrame(0.1, 3, 0) };
            KingAnims.AddAnimation("stand", kingStand);
            QueenAnims = new AnimationCollection();
            var queenStand = new Animation(royalty);
            queenStand.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 1), new AnimFrame(0.1, 1, 1), new AnimFrame(0.1, 2, 1), new AnimFrame(0.1, 3, 1) };
            QueenAnims.AddAnimation("stand", queenStand);
            var guards = content.LoadTexture("guard.png");
            GuardAnims = new AnimationCollection();
            var guardStand = new Animation(guards);
            guardStand.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 0), new AnimFrame(0.1, 1, 0), new AnimFrame(0.1, 2, 0), new AnimFrame(0.1, 3, 0) };
            GuardAnims.AddAnimation("stand", guardStand);
            var fab = content.LoadTexture("jailedfab.png");
            JailedFabAnims = new AnimationCollection();
            var fabStand = new Animation(fab);
            fabStand.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 0), new AnimFrame(0.1, 1, 0), new AnimFrame(0.1, 2, 0), new AnimFrame(0.1, 3, 0) };
            JailedFabAnims.AddAnimation("stand", fabStand);
            var fabEnd = content.LoadTexture("fabend.png");
            FabSplodeAnims = new AnimationCollection();
            var splode = new Animation(fabEnd);
            // This sheet uses 64 by 64 cells laid out as two rows of four frames, so the sixth
            // frame, cell (1, 1), is cut from pixel rectangle (64, 64, 64, 64).
            splode.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 0, 64, 64), new AnimFrame(0.1, 1, 0, 64, 64), new AnimFrame(0.1, 2, 0, 64, 64), new AnimFrame(0.1, 3, 0, 64, 64), new AnimFrame(0.1, 0, 1, 64, 64), new AnimFrame(0.1, 1, 1, 64, 64), new AnimFrame(0.1, 2, 1, 64, 64), new AnimFrame(0.1, 3, 1, 64, 64) };
            FabSplodeAnims.AddAnimation("stand", splode);

            var switches = content.LoadTexture("switches.png");
            SwitchAnims = new List<AnimationCollection>();
            // Five switch variants, one per column: row 0 holds the default look and row 1 the
            // "on" look.
            for (var i = 0; i < 5; i++)
            {
                var anim = new AnimationCollection();
                var sofAnim = new Animation(switches);
                sofAnim.Down = new List<AnimFrame>() { new AnimFrame(1, i, 0) };
                var sonAnim = new Animation(switches);
                sonAnim.Down = new List<AnimFrame>() { new AnimFrame(1, i, 1) };
                anim.AddAnimation("default", sofAnim);
                // Passing false here and for every later secondary state leaves the first
                // animation added to the collection marked differently from the rest.
                anim.AddAnimation("on", sonAnim, false);
                SwitchAnims.Add(anim);
            }

            var explosions = content.LoadTexture("explosion.png");
            var explosionFx = new List<AnimationCollection>();
            // Each of the four rows of the explosion sheet becomes its own variant with three
            // frames across columns 0 to 2.
            for(var i = 0; i < 4; i++)
            {
                var anim = new AnimationCollection();
                // Unlike most animations here, these are constructed with false as the second
                // argument.
                var expAnim = new Animation(explosions, false);
                expAnim.Down = new List<AnimFrame>() { new AnimFrame(0.085, 0, i), new AnimFrame(0.085, 1, i), new AnimFrame(0.085, 2, i) };
                anim.AddAnimation("default", expAnim);
                // Duration is the sum of the Down frames: 3 frames of 0.085 seconds give 0.255
                // seconds.
                anim.Duration = GetDuration(expAnim.Down);
                explosionFx.Add(anim);
            }

            Explosions = explosionFx;

            var koCountTexture = content.LoadTexture("ko_count.png");
            var kos = new AnimationCollection();
            // Counts down so the names run "8" to "1" while the column runs up: i = 8 reads column
            // 0 and i = 1 reads column 7, whose 32 by 37 cell starts at pixel x 224.
            for (var i = 8; i >= 1; i--)
            {
                var t = new Animation(koCountTexture);
                t.Down = new List<AnimFrame>() { new AnimFrame(1, 8 - i, 0, 32, 37) };
                // Only the first name added, "8", receives true as the third argument.
                kos.AddAnimation("" + i, t, i == 8);
            }

            KoCount = kos;

            var koStarsTexture = content.LoadTexture("ko_stars.png");
            var koStarsCollection = new AnimationCollection();
            var kostars = new Animation(koStarsTexture);
            // Six frames of 0.066 seconds across row 0, about 0.4 seconds per cycle.
            kostars.Down = new List<AnimFrame>() { new AnimFrame(0.066, 0, 0), new AnimFrame(0.066, 1, 0), new AnimFrame(0.066, 2, 0), new AnimFrame(0.066, 3, 0), new AnimFrame(0.066, 4, 0), new AnimFrame(0.066, 5, 0) };
            koStarsCollection.AddAnimation("default", kostars);
            KoStars = koStarsCollection;

            var punchsx = content.LoadTexture("punch.png");
            var punch = new AnimationCollection();
            var punchAnim = new Animation(punchsx);
            punchAnim.Down = new List<AnimFrame>() { new AnimFrame(0.066, 0, 0), new AnimFrame(0.066, 1, 0), new AnimFrame(0.066, 2, 0), new AnimFrame(0.066, 3, 0) };
            // Each facing direction has its own row: Down 0, Up 1, Left 2, Right 3, with columns 0
            // to 3 played in order.
            punchAnim.Up = new List<AnimFrame>() { new AnimFrame(0.066, 0, 1), new AnimFrame(0.066, 1, 1), new AnimFrame(0.066, 2, 1), new AnimFrame(0.066, 3, 1) };
            punchAnim.Left = new List<AnimFrame>() { new AnimFrame(0.066, 0, 2), new AnimFrame(0.066, 1, 2), new AnimFrame(0.066, 2, 2), new AnimFrame(0.066, 3, 2) };
            punchAnim.Right = new List<AnimFrame>() { new AnimFrame(0.066, 0, 3), new AnimFrame(0.066, 1, 3), new AnimFrame(0.066, 2, 3), new AnimFrame(0.066, 3, 3) };
            // Duration comes from the Down list alone; all four directions have four 0.066 second
            // frames, so it is 0.264 seconds whichever one plays.
            punch.Duration = GetDuration(punchAnim.Down);
            punch.AddAnimation("default", punchAnim);
            Punch = punch;

            var hatsx = content.LoadTexture("hats.png");

            // The four hat items below differ only in the column of row 0 they show: 0, 1, 2 and
            // 3.
            var winhat = new AnimationCollection();
            var winhatAnim = new Animation(hatsx);
            winhatAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 0, 0) };
            winhat.AddAnimation("default", winhatAnim);

            var legendHat = new AnimationCollection();
            var legendAnim = new Animation(hatsx);
            legendAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 1, 0) };
            legendHat.AddAnimation("default", legendAnim);

            var whoopsHat = new AnimationCollection();
            var whoopsAnim = new Animation(hatsx);
            whoopsAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 2, 0) };
            whoopsHat.AddAnimation("default", whoopsAnim);

            var bloodHat = new AnimationCollection();
            var bloodAnim = new Animation(hatsx);
            bloodAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 3, 0) };
            bloodHat.AddAnimation("default", bloodAnim);

            HatItemAnims = new List<AnimationCollection> { winhat, legendHat, whoopsHat, bloodHat };

            var doors = content.LoadTexture("door.png");
            DoorAnims = new List<AnimationCollection>();
            // Five door variants, one per column: row 0 is the closed look under "default" and row
            // 1 the "open" look.
            for (var i = 0; i < 5; i++)
            {
                var anim = new AnimationCollection();

                var doorAnim = new Animation(doors);
                doorAnim.Down = new List<AnimFrame>() { new AnimFrame(1, i, 0) };
                anim.AddAnimation("default", doorAnim);
                var openDoorAnim = new Animation(doors);
                openDoorAnim.Down = new List<AnimFrame>() { new AnimFrame(1, i, 1) };
                anim.AddAnimation("open", openDoorAnim, false);

                DoorAnims.Add(anim); 
            }

            var keys = content.LoadTexture("key.png");
            var keyAnim = new AnimationCollection();
            KeyAnims = keyAnim;
            var k = new Animation(keys);
            // The first frame lingers 1.5 seconds, then the next four frames play quickly at 0.066
            // seconds each.
            k.Down = new List<AnimFrame>() { new AnimFrame(1.5, 0, 0), new AnimFrame(0.066, 1, 0), new AnimFrame(0.066, 2, 0), new AnimFrame(0.066, 3, 0), new AnimFrame(0.066, 4, 0) };
            keyAnim.AddAnimation("default", k);

            var guests = content.LoadTexture("guest.png");
            var guestsAnim = new AnimationCollection();
            var guestStands = new Animation(guests);
            // Guest sheet rows: 0 stand, 1 angry, 2 hurt; the ko animation below reuses row 2 with
            // its own frame objects.
            guestStands.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 0), new AnimFrame(0.1, 1, 0), new AnimFrame(0.1, 2, 0), new AnimFrame(0.1, 3, 0) };
            guestsAnim.AddAnimation("stand", guestStands);
            // Angry and hurt are constructed with false, while stand and ko use the
            // single-argument constructor.
            var guestAngries = new Animation(guests, false);
            guestAngries.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 1), new AnimFrame(0.1, 1, 1), new AnimFrame(0.1, 2, 1), new AnimFrame(0.1, 3, 1) };
            guestsAnim.AddAnimation("angry", guestAngries, false);
            var guestHurts = new Animation(guests, false);
            guestHurts.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 2), new AnimFrame(0.1, 1, 2), new AnimFrame(0.1, 2, 2), new AnimFrame(0.1, 3, 2) };
            guestsAnim.AddAnimation("hurt", guestHurts, false);
            var guestKos = new Animation(guests);
            guestKos.Down = new List<AnimFrame>() { new AnimFrame(0.1, 0, 2), new AnimFrame(0.1, 1, 2), new AnimFrame(0.1, 2, 2), new AnimFrame(0.1, 3, 2) };
            guestsAnim.AddAnimation("ko", guestKos, false);

            GuestAnims = guestsAnim;

            // Each guest hat variant N uses column N of the guest sheet, row 3 for stand, row 4
            // for angry and row 5 for both hurt and ko, so it can be drawn over the matching guest
            // state.
            var guestHat0 = new AnimationCollection();
            var guestHat0Anim = new Animation(guests);
            guestHat0Anim.Down = new List<AnimFrame>() { new AnimFrame(1, 0, 3) };
            guestHat0.AddAnimation("stand", guestHat0Anim);
            var guestHat0AngryAnim = new Animation(guests);
            guestHat0AngryAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 0, 4) };
            guestHat0.AddAnimation("angry", guestHat0AngryAnim, false);
            var guestHat0HurtAnim = new Animation(guests);
            guestHat0HurtAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 0, 5) };
            guestHat0.AddAnimation("hurt", guestHat0HurtAnim, false);
            var guestHat0KoAnim = new Animation(guests);
            guestHat0KoAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 0, 5) };
            guestHat0.AddAnimation("ko", guestHat0KoAnim, false);
            var guestHat1 = new AnimationCollection();
            var guestHat1Anim = new Animation(guests);
            guestHat1Anim.Down = new List<AnimFrame>() { new AnimFrame(1, 1, 3) };
            guestHat1.AddAnimation("stand", guestHat1Anim);
            var guestHat1AngryAnim = new Animation(guests);
            guestHat1AngryAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 1, 4) };
            guestHat1.AddAnimation("angry", guestHat1AngryAnim, false);
            var guestHat1HurtAnim = new Animation(guests);
            guestHat1HurtAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 1, 5) };
            guestHat1.AddAnimation("hurt", guestHat1HurtAnim, false);
            var guestHat1KoAnim = new Animation(guests);
            guestHat1KoAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 1, 5) };
            guestHat1.AddAnimation("ko", guestHat1KoAnim, false);
            var guestHat2 = new AnimationCollection();
            var guestHat2Anim = new Animation(guests);
            guestHat2Anim.Down = new List<AnimFrame>() { new AnimFrame(1, 2, 3) };
            guestHat2.AddAnimation("stand", guestHat2Anim);
            var guestHat2AngryAnim = new Animation(guests);
            guestHat2AngryAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 2, 4) };
            guestHat2.AddAnimation("angry", guestHat2AngryAnim, false);
            var guestHat2HurtAnim = new Animation(guests);
            guestHat2HurtAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 2, 5) };
            guestHat2.AddAnimation("hurt", guestHat2HurtAnim, false);
            var guestHat2KoAnim = new Animation(guests);
            guestHat2KoAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 2, 5) };
            guestHat2.AddAnimation("ko", guestHat2KoAnim, false);
            var guestHat3 = new AnimationCollection();
            var guestHat3Anim = new Animation(guests);
            guestHat3Anim.Down = new List<AnimFrame>() { new AnimFrame(1, 3, 3) };
            guestHat3.AddAnimation("stand", guestHat3Anim);
            var guestHat3AngryAnim = new Animation(guests);
            guestHat3AngryAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 3, 4) };
            guestHat3.AddAnimation("angry", guestHat3AngryAnim, false);
            var guestHat3HurtAnim = new Animation(guests);
            guestHat3HurtAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 3, 5) };
            guestHat3.AddAnimation("hurt", guestHat3HurtAnim, false);
            var guestHat3KoAnim = new Animation(guests);
            guestHat3KoAnim.Down = new List<AnimFrame>() { new AnimFrame(1, 3, 5) };
            guestHat3.AddAnimation("ko", guestHat3KoAnim, false);

            GuestHatAnims = new List<AnimationCollection> { guestHat0, guestHat1, guestHat2, guestHat3 };

            var players = content.LoadTexture("player.png");
            var playerAnim = new AnimationCollection();
            PlayerAnims = playerAnim;
            var playerStand = new Animation(players);
            // The player sheet follows the punch row layout: Down 0, Up 1, Left 2, Right 3;
            // standing is column 0 of each row.
            playerStand.Down = new List<AnimFrame>() { new AnimFrame(0.15, 0, 0) };
            playerStand.Up = new List<AnimFrame>() { new AnimFrame(0.15, 0, 1) };
            playerStand.Left = new List<AnimFrame>() { new AnimFrame(0.15, 0, 2) };
            playerStand.Right = new List<AnimFrame>() { new AnimFrame(0.15, 0, 3) };
            playerAnim.AddAnimation("stand", playerStand);
            var playerWalk = new Animation(players);
            // Walking up or down cycles columns 1, 0, 2, 0, returning to the standing cell between
            // steps.
            playerWalk.Down = new List<AnimFrame>() { new AnimFrame(0.15, 1, 0), new AnimFrame(0.15, 0, 0), new AnimFrame(0.15, 2, 0), new AnimFrame(0.15, 0, 0) };
            playerWalk.Up = new List<AnimFrame>() { new AnimFrame(0.15, 1, 1), new AnimFrame(0.15, 0, 1), new AnimFrame(0.15, 2, 1), new AnimFrame(0.15, 0, 1) };
            // Sideways walking alternates only between columns 1 and 0, so it has two frames
            // instead of four.
            playerWalk.Left = new List<AnimFrame>() { new AnimFrame(0.15, 1, 2), new AnimFrame(0.15, 0, 2) };
            playerWalk.Right = new List<AnimFrame>() { new AnimFrame(0.15, 1, 3), new AnimFrame(0.15, 0, 3) };
            playerAnim.AddAnimation("walk", playerWalk, false);
            var playerHurt = new Animation(players, false);
            // Hurt uses columns 3 to 6 of each direction row at 0.085 seconds per frame.
            playerHurt.Down = new List<AnimFrame>() { new AnimFrame(0.085, 3, 0), new AnimFrame(0.085, 4, 0), new AnimFrame(0.085, 5, 0), new AnimFrame(0.085, 6, 0) };
            playerHurt.Up = new List<AnimFrame>() { new AnimFrame(0.085, 3, 1), new AnimFrame(0.085, 4, 1), new AnimFrame(0.085, 5, 1), new AnimFrame(0.085, 6, 1) };
            playerHurt.Left = new List<AnimFrame>() { new AnimFrame(0.085, 3, 2), new AnimFrame(0.085, 4, 2), new AnimFrame(0.085, 5, 2), new AnimFrame(0.085, 6, 2) };
            playerHurt.Right = new List<AnimFrame>() { new AnimFrame(0.085, 3, 3), new AnimFrame(0.085, 4, 3), new AnimFrame(0.085, 5, 3), new AnimFrame(0.085, 6, 3) };
            playerAnim.AddAnimation("hurt", playerHurt, false);

            // Each clone keeps the player's stand, walk and hurt frame layout but draws from a
            // different texture, so those textures must share the player sheet's grid.
            HatAnims = new List<AnimationCollection> { 
                playerAnim.Clone(content.LoadTexture("player_0.png")), 
                playerAnim.Clone(content.LoadTexture("player_1.png")), 
                playerAnim.Clone(content.LoadTexture("player_2.png")),
                playerAnim.Clone(content.LoadTexture("player_3.png"))
            };

            var fabAnims = content.LoadTexture("fab.png");
            // Clones the guest hat overlays onto the fab texture with unchanged rows, so these
            // read rows 3 to 5 of that sheet.
            var list1 = new List<AnimationCollection> {
                GuestHatAnims[0].Clone(fabAnims),
                GuestHatAnims[1].Clone(fabAnims),
                GuestHatAnims[2].Clone(fabAnims),
                GuestHatAnims[3].Clone(fabAnims)
            };

            // Built from the same four sources as list1; its frames are shifted below.
            var list2 = new List<AnimationCollection> { 
                GuestHatAnims[0].Clone(fabAnims),
                GuestHatAnims[1].Clone(fabAnims),
                GuestHatAnims[2].Clone(fabAnims),
                GuestHatAnims[3].Clone(fabAnims)
            };

            // AnimFrame does not override Equals or GetHashCode, so this set tracks frame
            // instances by reference; an instance reachable through several animations or
            // directions is shifted only once.
            var processed = new HashSet<AnimFrame>();

            foreach (var animset in list2)
            {
                foreach (var anim in animset.Animations)
                {
                    foreach (var frame in anim.Value.Frames)
                    {
                        if (!processed.Contains(frame))
                        {
                            // Moves each frame three rows down: stand row 3 becomes 6, angry row 4
                            // becomes 7, and hurt and ko row 5 become 8. SetTexture reads Y when
                            // it is called, so the shift only reaches sub-textures built from
                            // these frames afterwards.
                            frame.Y += 3;
                            processed.Add(frame);
                        }
                    }
                }
            }


            FabHatAnims = list1;
            FabDecalAnims = list2;
        }


        /// <summary>
        /// Adds up the Duration of every frame in list order; an empty list gives TimeSpan.Zero.
        /// </summary>
        public static TimeSpan GetDuration(List<AnimFrame> frames)
        {
            var ret = TimeSpan.Zero;
            foreach (var f in frames) { ret += f.Duration; }
            return ret;
        }
    }


    /// <summary>
    /// One cell of a sprite-sheet grid plus how long it is shown; Texture stays null until
    /// SetTexture is given a non-null texture.
    /// </summary>
    public class AnimFrame
    {
        /// <summary>
        /// X and Y are grid indices; pixel positions are derived from them in SetTexture.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public TimeSpan Duration { get; set; }
        public SubTexture Texture { get; set; }
        public string AnimName { get; set; }
        /// <summary>
        /// Takes the display time in seconds and defaults the cell size to 32 by 32 through the
        /// chained constructors.
        /// </summary>
        public AnimFrame(double durationSeconds, int x, int y)
            : this(TimeSpan.FromSeconds(durationSeconds), x, y)
        {

        }

        public AnimFrame(TimeSpan duration, int x, int y)
            : this(duration, x, y, 32, 32)
        {

        }

        /// <summary>
        /// Used where a sheet's cells are not 32 by 32, such as the 64 by 64 fab sheet or the 32 by
        /// 37 countdown digits.
        /// </summary>
        public AnimFrame(double durationSeconds, int x, int y, int width, int height)
            : this(TimeSpan.FromSeconds(durationSeconds), x, y, width, height)
        {

        }

        public AnimFrame(TimeSpan duration, int x, int y, int width, int height)
        {
            Width = width;
            Height = height;
            X = x;
            Y = y;
            Duration = duration;
        }

        /// <summary>
        /// Copies duration, cell position and size only; the copy has no Texture or AnimName until
        /// they are set on it.
        /// </summary>
        public AnimFrame Clone()
        {
            return new AnimFrame(this.Duration, this.X, this.Y, this.Width, this.Height);
        }

        /// <summary>
        /// A null texture is ignored and leaves any earlier Texture in place.
        /// </summary>
        public void SetTexture(Texture texture)
        {
            if (texture != null)
            {
                // Pixel rectangle is the cell index times the cell size: cell (2, 1) at 32 by 32
                // becomes (64, 32, 32, 32).
                this.Texture = new SubTexture(texture, new Rectangle(X * Width, Y * Height, Width, Height));
            }
        }
    }

}
