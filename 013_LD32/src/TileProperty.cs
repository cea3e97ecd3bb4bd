/*
 * Pairs a property type with an untyped value from tile data. Each accessor casts that value to
 * the shape its property type expects, and the cast throws if the value holds a different type.
 */
using System;
using LD32.Entities;
using Brivizo;

namespace LD32
{
    public struct TileProperty
    {
        public readonly TilePropertyType Type;
        public readonly object Value;

        public TileProperty(TilePropertyType type)
        {
            Type = type;
            Value = null;
        }

        public TileProperty(TilePropertyType type, object value)
        {
            Type = type;
            Value = value;
        }

        public int Linked
        {
            get
            {
                // Value must be a boxed double, because unboxing demands the exact type and a
                // boxed int would throw.
                return (int)(double)Value;
            }
        }

        public bool Bridge
        {
            get
            {
                // Value must be a boxed bool, otherwise the cast throws.
                return (bool)Value;
            }
        }

        public Direction PushDirection
        {
            get
            {
                var push = (PushType)Value;
                // Only one direction is returned. The checks run Left, Right, Up, Down, so Left|Up
                // yields DirLeft, and no direction flag yields DirNone.
                if(push.HasFlag(PushType.Left))
                    return Direction.DirLeft;
                if(push.HasFlag(PushType.Right))
                    return Direction.DirRight;
                if(push.HasFlag(PushType.Up))
                    return Direction.DirUp;
                if(push.HasFlag(PushType.Down))
                    return Direction.DirDown;
                return Direction.DirNone;
            }
        }

        public Type PushWhich
        {
            get
            {
                var push = (PushType)Value;
                // Both flags, or neither, give Entity. A single flag gives just that class, so
                // Guest alone yields Guest.
                if(push.HasFlag(PushType.Player) && push.HasFlag(PushType.Guest))
                    return typeof(Entity);
                if(push.HasFlag(PushType.Player))
                    return typeof(Player);
                if(push.HasFlag(PushType.Guest))
                    return typeof(Guest);
                return typeof(Entity);
            }
        }

        public Type BlockWhich
        {
            get
            {
                var push = (BlockType)Value;
                // Same mapping as PushWhich, but read from BlockType flags.
                if(push.HasFlag(BlockType.Player) && push.HasFlag(BlockType.Guest))
                    return typeof(Entity);
                if(push.HasFlag(BlockType.Player))
                    return typeof(Player);
                if(push.HasFlag(BlockType.Guest))
                    return typeof(Guest);
                return typeof(Entity);
            }
        }

        public Color WaterColor
        {
            get
            {
                // A value that is not a Color falls back to the engine's default water colour.
                if(Value != null && Value is Color)
                    return (Color)Value;
                return Engine.WaterColor;
            }
        }

        public string ResetSound
        {
            get
            {
                // Null stays null, and any non-string value makes the cast throw.
                if(Value == null)
                    return null;
                return (string)Value;
            }
        }

        public string SoundAsset
        {
            get
            {
                if(Value == null)
                    return null;
                return (string)Value;
            }
        }

        public string MusicAsset
        {
            get
            {
                if(Value == null)
                    return null;
                return (string)Value;
            }
        }
    }
}
