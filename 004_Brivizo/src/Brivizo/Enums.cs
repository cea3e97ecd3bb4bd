using System;
using System.Runtime.CompilerServices;

namespace Brivizo
{
    [PreserveMemberCase]
    public enum FileType
    {
        Canvas,
        Binary,
        Text,
        BufferedAudio,
        StreamingAudio,
        AnimatedGif,
        /// <summary>
        /// This is an alias for AnimatedGif.
        /// </summary>
        Gif = AnimatedGif,
        GIF = AnimatedGif,
        Sound = BufferedAudio,
        Music = StreamingAudio,
        JSON = Text
    }
    public enum BinaryTextFormat
    {
        Array, HexUpperCase, HexLowerCase
    }
    public enum CenterOptions
    {
        None,
        Floor,
        Ceiling,
        Round,
        Truncate,
        /// <summary>
        /// An odd leftover puts the extra pixel right and below: the same as Floor.
        /// </summary>
        CenterLeftTop = Floor
    }
    public enum ColorLerpMode
    {
        Rgb, Hsv,
        Hsl,
        /// <summary>
        /// This is an alias for Hsv.
        /// </summary>
        Hsb = Hsv
    }
    [Brivizo.Gui.Documentation.GuiSupport]
    public enum HAlign { Left = 0, Center, Right }

    /// <summary>
    /// Network equals Big, and System, Unknown and Host share 0x02, so a switch allows one label
    /// per value and ToString may print any alias.
    /// </summary>
    [PreserveMemberCase]
    public enum Endian
    {
        Little = 0x00,
        Big = 0x01,
        System = 0x02,
        Network = 0x01,
        Unknown = 0x02,
        Host = 0x02
    }
}
