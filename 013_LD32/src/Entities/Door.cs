/*
 * A door tile that blocks movement until it is open or an entity with a key reaches it. A key
 * holder opens it on contact, and a player passing through an open or just-opened door finishes
 * the level. Its open flag is saved and restored alongside the base entity fields.
 */
using Brivizo;
using System;
using System.Collections.Generic;

namespace LD32.Entities
{
    public class Door : Entity
    {
        public bool IsOpen { get; set; }

        public Door()
        {
        }

        /// <summary>
        /// type picks the floor theme, so the door's animation set matches the floor it sits on.
        /// </summary>
        public Door(LevelScene map, IncrementalID id, int type, int tileX, int tileY)
            : base(map, id, tileX, tileY)
        {
            SwitchFloorTheme(type);
        }

        /// <summary>
        /// Gives a blank door for rebuilding from a saved state; FromState then supplies the real
        /// fields.
        /// </summary>
        public override Entity CreateNew(LevelScene map, IncrementalID id)
        {
            return new Door(map, id, 0, 0, 0);
        }

        public override Dictionary<string, object> ToState()
        {
            var d = base.ToState();
            d["isOpen"] = IsOpen;
            return d;
        }
        
        public override void FromState(Dictionary<string, object> map)
        {
            base.FromState(map);
            IsOpen = (bool)map["isOpen"];
        }

        public void Open()
        {
            Map.Game.PlaySound("kagi4", true);

            SwitchAnimation("open");
            IsOpen = true;
        }

        /// <summary>
        /// Opening happens inside the pass check, so the sound and animation start on the same call
        /// that lets the key holder through.
        /// </summary>
        public override bool CanPass(Entity ent)
        {
            if (IsOpen)
            {
                if (ent is Player)
                {
                    Console.WriteLine("Door opened. You did it!");
                    Map.Finish(true, true);
                }
                return true;
            }
            else if (ent.HasKey)
            {
                Open();
                if (ent is Player)
                {
                    Console.WriteLine("Door opened. You did it!");
                    Map.Finish(true, true);
                }
                return true;
            }
            return false;
        }

        public override void SwitchFloorTheme(int floor)
        {
            // Floors outside 0..4 clamp to the nearest end, so floor 7 uses theme 4 and floor -1
            // uses theme 0.
            Anims = Animations.DoorAnims[Calc.Clamp(floor, 0, 4)];
        }

        public override bool FloorSkinned { get { return true; } }
    }
}
