/*
 * Holds tile definitions and turns their loosely typed fields into engine values. A TileDefJson
 * holds a list of tiles. Each tile has frames, whose Duration text GetTileFrame parses into a
 * TileFrame. Each tile also has a property dictionary, which ConvertedProperties maps lazily to
 * typed TileProperty values. Property keys match regardless of case, and keys that are not
 * recognised yield nothing.
 */
using Brivizo;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace LD32.Json
{
    [DefaultMemberReflectability(MemberReflectability.NoneAndAttributedPropertiesPlusSpecific)]
    public class TileDefFrameJson
    {
        public int ID { get; set; }
        public string Duration { get; set; }

        /// <summary>
        /// Duration is either one number or two numbers joined by '-', parsed with the invariant
        /// culture. For example, "0.5" gives TileFrame(ID, 0.5, 0.5) and "0.2-0.8" gives
        /// TileFrame(ID, 0.2, 0.8). Any parts after the second are ignored, and a part that is not
        /// numeric makes double.Parse throw.
        /// </summary>
        public TileFrame GetTileFrame()
        {
            var d = Duration.Split('-');
            if (d.Length == 1)
            {
                var s = double.Parse(d[0], CultureInfo.InvariantCulture);
                return new TileFrame(ID, s, s);
            }
            else
            {
                double x = double.Parse(d[0], CultureInfo.InvariantCulture), y = double.Parse(d[1], CultureInfo.InvariantCulture);
                return new TileFrame(ID, x, y);
            }
        }
    }

    [DefaultMemberReflectability(MemberReflectability.NoneAndAttributedPropertiesPlusSpecific)]
    public class TileDefJson
    {
        public ReflectableList<TileDefTileJson> TileDefs { get; set; }
    }

    [DefaultMemberReflectability(MemberReflectability.NoneAndAttributedPropertiesPlusSpecific)]
    public class TileDefTileJson
    {
        public int ID { get; set; }
        public ReflectableList<TileDefFrameJson> Frames { get; set; }
        public ReflectableDict<string, object> Properties { get; set; }

        /// <summary>
        /// This is an iterator, so conversion runs again on each enumeration. A null Properties
        /// only throws once the result is enumerated.
        /// </summary>
        public IEnumerable<TileProperty> ConvertedProperties
        {
            get
            {
                foreach (var x in Properties)
                {
                    // Values are compared as lowercased invariant strings, and a null value
                    // becomes the empty string.
                    var value = (x.Value == null ? "" : x.Value.ToStringInvariant().ToLowerInvariant());
                    switch (x.Key.ToLowerInvariant()) // property name case insensitive
                    {
                        case "sound":
                            yield return new TileProperty(TilePropertyType.Sound, value.Trim());
                            break;
                        case "music":
                            yield return new TileProperty(TilePropertyType.Music, value.Trim());
                            break;
                        case "reset":
                            // A bool or double value names no target, so it is blanked and the
                            // property carries null. For example, true or 1.0 yields Reset with
                            // null, while "Level2" yields "level2".
                            if (x.Value is bool || (x.Value != null && typeof(double).IsAssignableFrom(x.Value.GetType())))
                                value = "";
                            yield return new TileProperty(TilePropertyType.Reset, value.IsNullOrEmpty() ? null : value.Trim());
                            break;
                        case "blocks":
                            // Text that is empty or not recognised leaves BlockType.All.
                            var b = BlockType.All;
                            switch (value.Trim())
                            {
                                case "all": b = BlockType.All; break;
                                case "guest": b = BlockType.Guest; break;
                                case "player": b = BlockType.Player; break;
                            }
                            yield return new TileProperty(TilePropertyType.Blocks, b);
                            break;
                        case "water":
                            Color water;
                            // When Color.FromHex reports failure, the property falls back to
                            // Engine.WaterColor.
                            yield return !Color.FromHex(value, "#", out water) ? new TileProperty(TilePropertyType.Water, Engine.WaterColor) : new TileProperty(TilePropertyType.Water, water);
                            break;
                        case "linked":
                            // Linked and Bridge pass the raw value through rather than the
                            // lowercased string.
                            yield return new TileProperty(TilePropertyType.Linked, x.Value);
                            break;
                        case "bridge":
                            yield return new TileProperty(TilePropertyType.Bridge, x.Value);
                            break;
                        case "push":
                            // The format is a direction optionally followed by a comma and a
                            // target. For example, "left,player" gives PushType.Left |
                            // PushType.Player, and an unknown direction stays PushType.All.
                            string[] ps = value.Split(',');
                            var pt = PushType.All;
                            switch (ps[0].Trim())
                            {
                                case "left": pt = PushType.Left; break;
                                case "right": pt = PushType.Right; break;
                                case "up": pt = PushType.Up; break;
                                case "down": pt = PushType.Down; break;
                            }
                            // A missing or unknown second part leaves PushType.All, so "up" yields
                            // PushType.Up | PushType.All.
                            var pv = PushType.All;
                            if (ps.Length > 1)
                                switch (ps[1].Trim())
                                {
                                    case "all": pv = PushType.All; break;
                                    case "guest": pv = PushType.Guest; break;
                                    case "player": pv = PushType.Player; break;
                                }
                            yield return new TileProperty(TilePropertyType.Push, pt | pv);
                            break;
                    }
                }
            }
        }
    }
}
