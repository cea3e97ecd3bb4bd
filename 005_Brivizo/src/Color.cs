/*
 * Stores a color as four 8-bit channels packed into one int, with R in the lowest byte, then G,
 * then B, and A in the highest byte. Every constructor ends up writing that one int, and every
 * accessor unpacks a byte from it. The arithmetic operators, Lerp and Premultiply convert each
 * operand to HdrColor, work channel by channel, and build a new Color from the results. Equality
 * and hashing look only at the packed int. A set of named colors, a list of raw values and a
 * name-to-value dictionary back random selection and case-insensitive lookup by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Imaging = System.Drawing.Imaging;

using System.Runtime.CompilerServices;
using DonkeyScript;

namespace Brivizo
{
	/// <summary>
	/// A color represented in integer space.
	/// </summary>
	[DonkeyType]
	[DefaultMemberReflectability(MemberReflectability.Allow)]
	public partial struct Color
	{
		/// <summary>
		/// The only instance state: bits 0–7 hold R, 8–15 hold G, 16–23 hold B and 24–31 hold A.
		/// Because the field is readonly, a Color never changes after construction, and every
		/// operator returns a new value.
		/// </summary>
		private readonly int packed;

		/// <summary>RGBA order</summary>
		[ScriptName("$_ctor1")]
		public Color(int value) {
			// Takes an already-packed value as is, so the caller must follow the byte layout
			// described on the field.
			this.packed = value;
		}
		/// <summary>RGBA order</summary>
		[ScriptName("$_ctor2")]
		public Color(uint value) : this((int)value)
		{}
		/// <summary>RGBA order</summary>
		[ScriptName("$_ctor3")]
		public Color(int r, int g, int b, int a = 255) {
			// Each channel is masked to its own byte after shifting, so only the low 8 bits of
			// each argument survive. For example, r = 300 stores 300 & 0xFF = 44, and r = -1
			// stores 255. All four-argument constructors, including the float and double ones, end
			// here, so no path clamps a channel.
			packed  =  0;
			packed |=  r & 0x0000FF;
			packed |=  (int)(g << 8)  & 0x00FF00;
			packed |=  (int)(b << 16) & 0xFF0000;
			// A value of 255 shifted left by 24 lands in the sign bit, so opaque colors have a
			// negative packed int. The mask needs unchecked because 0xFF000000 does not fit in an
			// int literal.
			packed |=  (int)(a << 24) & unchecked((int)0xFF000000);
		}
		/// <summary>RGBA order</summary>
		[ScriptName("$_ctor4")]
		public Color(float r, float g, float b, float a = 1f)
		: this((int)(r * 255), (int)(g * 255), (int)(b * 255), (int)(a * 255))
		{}
		/// <summary>RGBA order</summary>
		[ScriptName("$_ctor5")]
		public Color(double r, double g, double b, double a = 1.0)
		: this((int)(r * 255), (int)(g * 255), (int)(b * 255), (int)(a * 255))
		{}

		/// <summary>RGBA order</summary>
		public override string ToString() {
			// Prints the unpacked byte values through the R, G, B and A properties, not the raw
			// packed int.
			return string.Format("[Color: R={0}, G={1}, B={2}, A={3}]", R, G, B, A);
		}

		/// <summary>
		/// Passes the packed int straight to HdrColor. Every arithmetic operator below goes through
		/// this conversion before it does any math.
		/// </summary>
		public static implicit operator HdrColor(Color c) {
			return new HdrColor(c.packed);
		}

		/// <summary>
		/// System.Drawing.Color.FromArgb takes alpha first, so the channels are reordered here. The
		/// stored layout itself does not change.
		/// </summary>
		public static implicit operator System.Drawing.Color(Color c) {
			return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
		}

		/// <summary>
		/// Scales all four channels, alpha included, by num. The four products go to a
		/// four-argument constructor, which truncates and masks them to bytes. Results outside the
		/// byte range therefore wrap instead of saturating.
		/// </summary>
		public static Color operator *(Color col, double num) {
		    HdrColor col1 = (HdrColor)col;
			return new Color(col1.R * num, col1.G * num, col1.B * num, col1.A * num);
		}
		/// <summary>
		/// Same computation as the Color-first overload, so the scalar can stand on either side of
		/// the operator.
		/// </summary>
		public static Color operator *(double num, Color col) {
		    HdrColor col1 = (HdrColor)col;
			return new Color(col1.R * num, col1.G * num, col1.B * num, col1.A * num);
		}
		/// <summary>
		/// Divides every channel, alpha included, by num. The quotients then go through the same
		/// byte masking as multiplication.
		/// </summary>
		public static Color operator /(Color col, double num) {
		    HdrColor col1 = (HdrColor)col;
			return new Color(col1.R / num, col1.G / num, col1.B / num, col1.A / num);
		}
		/// <summary>
		/// Divides channel by channel, so each result channel depends only on the matching channels
		/// of the two colors.
		/// </summary>
		public static Color operator /(Color col1, Color col2) {
		    HdrColor c1 = (HdrColor)col1; HdrColor c2 = (HdrColor)col2;
			return new Color(c1.R / c2.R, c1.G / c2.G, c1.B / c2.B, c1.A / c2.A);
		}
		/// <summary>
		/// Multiplies channel by channel, alpha included, which modulates one color by another.
		/// </summary>
		public static Color operator *(Color col1, Color col2) {
		    HdrColor c1 = (HdrColor)col1; HdrColor c2 = (HdrColor)col2;
			return new Color(c1.R * c2.R, c1.G * c2.G, c1.B * c2.B, c1.A * c2.A);
		}
		/// <summary>
		/// Adds channel by channel, with no clamping: any overflow is left to the byte masks in the
		/// four-argument constructor.
		/// </summary>
		public static Color operator +(Color col1, Color col2) {
		    HdrColor c1 = (HdrColor)col1; HdrColor c2 = (HdrColor)col2;
			return new Color(c1.R + c2.R, c1.G + c2.G, c1.B + c2.B, c1.A + c2.A);
		}
		/// <summary>
		/// Subtracts channel by channel. A negative result is masked, not clamped at zero.
		/// </summary>
		public static Color operator -(Color col1, Color col2) {
		    HdrColor c1 = (HdrColor)col1; HdrColor c2 = (HdrColor)col2;
			return new Color(c1.R - c2.R, c1.G - c2.G, c1.B - c2.B, c1.A - c2.A);
		}

		/// <summary>
		/// Instance shortcut for Lerp with this color as the start point, so amount 0 returns this
		/// color's channels and amount 1 returns col's.
		/// </summary>
		public Color Mix(Color col, double amount) {
			return Lerp(this, col, amount);
		}

		/// <summary>
		/// Interpolates each channel with Calc.Lerp, which computes value1 + (value2 - value1) *
		/// amount. Alpha 0 gives col1's channels, alpha 1 gives col2's, and alpha 0.5 gives the
		/// midpoint of each channel. Values outside 0–1 extrapolate, and the results go through the
		/// byte masks.
		/// </summary>
		[ScriptName("$_lerp")]
		public static Color Lerp(Color col1, Color col2, double alpha) {
		    HdrColor c1 = col1;
		    HdrColor c2 = col2;
			return new Color(Calc.Lerp(c1.R, c2.R, alpha), Calc.Lerp(c1.G, c2.G, alpha), Calc.Lerp(c1.B, c2.B, alpha), Calc.Lerp(c1.A, c2.A, alpha));
		}
		
		/// <summary>
		/// Narrows scalar to float before the operator widens it back to double, so the factor
		/// carries only float precision.
		/// </summary>
		[ScriptName("$_multiply")]
		public static Color Multiply(Color c, double scalar) {
			return c * (float)scalar;
		}

		/// <summary>
		/// Instance form that forwards to the static overload.
		/// </summary>
		[ScriptName("$_premultiply1")]
		public Color Premultiply() {
			return Premultiply(this);
		}

		/// <summary>
		/// Multiplies R, G and B by the HdrColor alpha and keeps alpha unchanged. The result still
		/// goes through a four-argument constructor.
		/// </summary>
		[ScriptName("$_premultiply2")]
		public static Color Premultiply(Color c) {
			HdrColor col = (HdrColor)c;
			return new Color(col.R * col.A, col.G * col.A, col.B * col.A, col.A);
		}
		
		/// <summary>
		/// The as Color? test unboxes a boxed Color and yields null for any other type. Only the
		/// packed ints are compared after that.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			var c = obj as Color?;
			if (c == null) return false;
			return c.Value.packed == packed;
		}
		
		/// <summary>
		/// Typed overload that avoids boxing. Both operators below rely on it.
		/// </summary>
		public bool Equals(Color c)
		{
		    return packed == c.packed;
		}
		
		/// <summary>
		/// Hashes the packed int, so two colors that are equal under Equals always hash alike.
		/// </summary>
		public override int GetHashCode()
		{
		    return packed.GetHashCode();
		}

		/// <summary>
		/// Equality means an identical packed int, so colors that differ in any channel, alpha
		/// included, are unequal.
		/// </summary>
		public static bool operator ==(Color lhs, Color rhs) { return lhs.Equals(rhs); }
		public static bool operator !=(Color lhs, Color rhs) { return !lhs.Equals(rhs); }

		/// <summary>
		/// Exposes the raw packed int, in the same layout that Color(int) accepts.
		/// </summary>
		[ScriptName("$_packed")]
		public int Packed	{ get { return packed; } }

		/// <summary>
		/// Each channel getter masks its byte and shifts it down to the range 0–255.
		/// </summary>
		[ScriptName("$_r")]
		public byte R { get { return (byte)(packed & 0x000000FF); } }
		[ScriptName("$_g")]
		public byte G { get { return (byte)((packed & 0x0000FF00) >> 8); } }
		[ScriptName("$_b")]
		public byte B { get { return (byte)((packed & 0x00FF0000) >> 16); } }
		/// <summary>
		/// The shift is arithmetic, so a negative packed int sign-extends. The byte cast still
		/// keeps the right low 8 bits: packed 0xFF000000 shifts to -1, which casts to 255.
		/// </summary>
		[ScriptName("$_a")]
		public byte A { get { return (byte)((packed & unchecked((int)0xFF000000)) >> 24); } }

		/// <summary>
		/// Shared generator, created on the first call that passes no Random and reused after that.
		/// Because it is assigned to a Random variable, RNG must be a Random.
		/// </summary>
		private static RNG randomizer;
		/// <summary>
		/// A caller-supplied Random takes priority. Only when it is null does the method fall back
		/// to the shared randomizer.
		/// </summary>
		public static Color GetRandomNamed(Random random = null) {
			if(random == null) {
				if(randomizer == null) randomizer = new RNG();
				random = randomizer;
			}
			// Next(Count) returns an index from 0 to Count - 1, so every entry of colorValues can
			// be picked. The list starts with 0u, so a fully zero color, transparent in every
			// channel, is possible.
			return new Color(colorValues[random.Next(colorValues.Count)]);
		}

		/// <summary>
		/// Returns null for a name that is not in the dictionary, instead of a default color. A
		/// null name throws as soon as ToLowerInvariant is called on it.
		/// </summary>
		public static Color? FromName(string name) {
			// Lowercasing makes the lookup case-insensitive. Spaces or other characters are not
			// stripped, so "Alice Blue" does not match.
			name = name.ToLowerInvariant();
			uint val;
			// A matching value goes through Color(uint), which keeps its bits unchanged as the
			// packed int.
			return namedColors.TryGetValue(name, out val)? new Color(val) : default(Color?);
		}

		#region Transparent Colors       
		/// <summary>
		/// Both names hold packed value 0, meaning every channel, alpha included, is zero.
		/// </summary>
		public static readonly Color TransparentBlack = new Color(0x00000000);
		public static readonly Color Transparent = new Color(0x00000000);
		#endregion
		#region Named Colors
		/// <summary>
		/// Each named value is a uint packed in the field's layout and passed through Color(uint),
		/// so its lowest byte is R and its highest byte is A.
		/// </summary>
		public static readonly Color AliceBlue   = new Color(4294965488u);
		public static readonly Color AntiqueWhite = new Color(4292340730u);
		public static readonly Color Aqua = new Color(4294967040u);
		public static readonly Color Aquamarine   = new Color(4292149119u);
		public static readonly Color Azure   = new Color(4294967280u);
		public static readonly Color Beige   = new Color(4292670965u);
		public static readonly Color Bisque   = new Color(4291093759u);
		public static readonly Color Black   = new Color(4278190080u);
		public static readonly Color BlanchedAlmond   = new Color(4291685375u);
		public static readonly Color Blue   = new Color(4294901760u);
		public static readonly Color BlueViolet  = new Color(4293012362u);
		public static readonly Color Brown   = new Color(4280953509u);
		public static readonly Color BurlyWood   = new Color(4287084766u);
		public static readonly Color CadetBlue  = new Color(4288716383u);
		public static readonly Color Chartreuse   = new Color(4278255487u);
		public static readonly Color Chocolate   = new Color(4280183250u);
		public static readonly Color Coral   = new Color(4283465727u);
		public static readonly Color CornflowerBlue  = new Color(4293760356u);
		public static readonly Color Cornsilk   = new Color(4292671743u);
		public static readonly Color Crimson   = new Color(4282127580u);
		public static readonly Color Cyan   = new Color(4294967040u);
		public static readonly Color DarkBlue   = new Color(4287299584u);
		public static readonly Color DarkCyan   = new Color(4287335168u);
		public static readonly Color DarkGoldenrod   = new Color(4278945464u);
		public static readonly Color DarkGray   = new Color(4289309097u);
		public static readonly Color DarkGreen   = new Color(4278215680u);
		public static readonly Color DarkKhaki   = new Color(4285249469u);
		public static readonly Color DarkMagenta   = new Color(4287299723u);
		public static readonly Color DarkOliveGreen   = new Color(4281297749u);
		public static readonly Color DarkOrange   = new Color(4278226175u);
		public static readonly Color DarkOrchid   = new Color(4291572377u);
		public static readonly Color DarkRed   = new Color(4278190219u);
		public static readonly Color DarkSalmon   = new Color(4286224105u);
		public static readonly Color DarkSeaGreen   = new Color(4287347855u);
		public static readonly Color DarkSlateBlue   = new Color(4287315272u);
		public static readonly Color DarkSlateGray   = new Color(4283387695u);
		public static readonly Color DarkTurquoise   = new Color(4291939840u);
		public static readonly Color DarkViolet   = new Color(4292018324u);
		public static readonly Color DeepPink   = new Color(4287829247u);
		public static readonly Color DeepSkyBlue   = new Color(4294950656u);
		public static readonly Color DimGray   = new Color(4285098345u);
		public static readonly Color DodgerBlue  = new Color(4294938654u);
		public static readonly Color Firebrick   = new Color(4280427186u);
		public static readonly Color FloralWhite  = new Color(4293982975u);
		public static readonly Color ForestGreen  = new Color(4280453922u);
		public static readonly Color Fuchsia  = new Color(4294902015u);
		public static readonly Color Gainsboro  = new Color(4292664540u);
		public static readonly Color GhostWhite  = new Color(4294965496u);
		public static readonly Color Gold  = new Color(4278245375u);
		public static readonly Color Goldenrod  = new Color(4280329690u);
		public static readonly Color Gray  = new Color(4286611584u);
		public static readonly Color Green  = new Color(4278222848u);
		public static readonly Color GreenYellow  = new Color(4281335725u);
		public static readonly Color Honeydew  = new Color(4293984240u);
		public static readonly Color HotPink  = new Color(4290013695u);
		public static readonly Color IndianRed  = new Color(4284243149u);
		public static readonly Color Indigo  = new Color(4286709835u);
		public static readonly Color Ivory  = new Color(4293984255u);
		public static readonly Color Khaki  = new Color(4287424240u);
		public static readonly Color Lavender  = new Color(4294633190u);
		public static readonly Color LavenderBlush  = new Color(4294308095u);
		public static readonly Color LawnGreen  = new Color(4278254716u);
		public static readonly Color LemonChiffon = new Color(4291689215u);
		public static readonly Color LightBlue  = new Color(4293318829u);
		public static readonly Color LightCoral  = new Color(4286611696u);
		public static readonly Color LightCyan  = new Color(4294967264u);
		public static readonly Color LightGoldenrodYellow  = new Color(4292016890u);
		public static readonly Color LightGray  = new Color(4292072403u);
		public static readonly Color LightGreen  = new Color(4287688336u);
		public static readonly Color LightPink  = new Color(4290885375u);
		public static readonly Color LightSalmon  = new Color(4286226687u);
		public static readonly Color LightSeaGreen  = new Color(4289376800u);
		public static readonly Color LightSkyBlue  = new Color(4294626951u);
		public static readonly Color LightSlateGray  = new Color(4288252023u);
		public static readonly Color LightSteelBlue  = new Color(4292789424u);
		public static readonly Color LightYellow  = new Color(4292935679u);
		public static readonly Color Lime  = new Color(4278255360u);
		public static readonly Color LimeGreen  = new Color(4281519410u);
		public static readonly Color Linen  = new Color(4293325050u);
		public static readonly Color Magenta  = new Color(4294902015u);
		public static readonly Color Maroon  = new Color(4278190208u);
		public static readonly Color MediumAquamarine  = new Color(4289383782u);
		public static readonly Color MediumBlue  = new Color(4291624960u);
		public static readonly Color MediumOrchid  = new Color(4292040122u);
		public static readonly Color MediumPurple  = new Color(4292571283u);
		public static readonly Color MediumSeaGreen  = new Color(4285641532u);
		public static readonly Color MediumSlateBlue  = new Color(4293814395u);
		public static readonly Color MediumSpringGreen  = new Color(4288346624u);
		public static readonly Color MediumTurquoise  = new Color(4291613000u);
		public static readonly Color MediumVioletRed  = new Color(4286911943u);
		public static readonly Color MidnightBlue  = new Color(4285536537u);
		public static readonly Color MintCream  = new Color(4294639605u);
		public static readonly Color MistyRose  = new Color(4292994303u);
		public static readonly Color Moccasin  = new Color(4290110719u);
		public static readonly Color NavajoWhite  = new Color(4289584895u);
		public static readonly Color Navy  = new Color(4286578688u);
		public static readonly Color OldLace  = new Color(4293326333u);
		public static readonly Color Olive  = new Color(4278222976u);
		public static readonly Color OliveDrab  = new Color(4280520299u);
		public static readonly Color Orange  = new Color(4278232575u);
		public static readonly Color OrangeRed  = new Color(4278207999u);
		public static readonly Color Orchid  = new Color(4292243674u);
		public static readonly Color PaleGoldenrod  = new Color(4289390830u);
		public static readonly Color PaleGreen  = new Color(4288215960u);
		public static readonly Color PaleTurquoise  = new Color(4293848751u);
		public static readonly Color PaleVioletRed  = new Color(4287852763u);
		public static readonly Color PapayaWhip  = new Color(4292210687u);
		public static readonly Color PeachPuff  = new Color(4290370303u);
		public static readonly Color Peru  = new Color(4282353101u);
		public static readonly Color Pink  = new Color(4291543295u);
		public static readonly Color Plum  = new Color(4292714717u);
		public static readonly Color PowderBlue  = new Color(4293320880u);
		public static readonly Color Purple  = new Color(4286578816u);
		public static readonly Color Red  = new Color(4278190335u);
		public static readonly Color RosyBrown  = new Color(4287598524u);
		public static readonly Color RoyalBlue  = new Color(4292962625u);
		public static readonly Color SaddleBrown  = new Color(4279453067u);
		public static readonly Color Salmon  = new Color(4285694202u);
		public static readonly Color SandyBrown  = new Color(4284523764u);
		public static readonly Color SeaGreen  = new Color(4283927342u);
		public static readonly Color SeaShell  = new Color(4293850623u);
		public static readonly Color Sienna  = new Color(4281160352u);
		public static readonly Color Silver  = new Color(4290822336u);
		public static readonly Color SkyBlue  = new Color(4293643911u);
		public static readonly Color SlateBlue  = new Color(4291648106u);
		public static readonly Color SlateGray  = new Color(4287660144u);
		public static readonly Color Snow  = new Color(4294638335u);
		public static readonly Color SpringGreen  = new Color(4286578432u);
		public static readonly Color SteelBlue  = new Color(4290019910u);
		public static readonly Color Tan  = new Color(4287411410u);
		public static readonly Color Teal  = new Color(4286611456u);
		public static readonly Color Thistle  = new Color(4292394968u);
		public static readonly Color Tomato  = new Color(4282868735u);
		public static readonly Color Turquoise  = new Color(4291878976u);
		public static readonly Color Violet  = new Color(4293821166u);
		public static readonly Color Wheat  = new Color(4289978101u);
		public static readonly Color White  = new Color(4294967295u);
		public static readonly Color WhiteSmoke  = new Color(4294309365u);
		public static readonly Color Yellow  = new Color(4278255615u);
		public static readonly Color YellowGreen  = new Color(4281519514u);
		#endregion

		/// <summary>
		/// Raw packed values used only by GetRandomNamed, which picks one by uniform index.
		/// Repeated values are more likely to be chosen.
		/// </summary>
		private static readonly List<uint> colorValues = new List<uint>(){
			0u, 4294965488u, 4292340730u, 4294967040u, 4292149119u, 4294967280u, 4292670965u, 4291093759u,
			4278190080u, 4291685375u, 4294901760u, 4293012362u, 4280953509u, 4287084766u, 4288716383u, 4278255487u,
			4280183250u, 4283465727u, 4293760356u, 4292671743u, 4282127580u, 4294967040u, 4287299584u, 4287335168u,
			4278945464u, 4289309097u, 4278215680u, 4285249469u, 4287299723u, 4281297749u, 4278226175u, 4291572377u,
			4278190219u, 4286224105u, 4287347855u, 4287315272u, 4283387695u, 4291939840u, 4292018324u, 4287829247u,
			4294950656u, 4285098345u, 4294938654u, 4280427186u, 4293982975u, 4280453922u, 4294902015u, 4292664540u,
			4294965496u, 4278245375u, 4280329690u, 4286611584u, 4278222848u, 4281335725u, 4293984240u, 4290013695u,
			4284243149u, 4286709835u, 4293984255u, 4287424240u, 4294633190u, 4294308095u, 4278254716u, 4291689215u,
			4293318829u, 4286611696u, 4294967264u, 4292016890u, 4292072403u, 4287688336u, 4290885375u, 4286226687u,
			4289376800u, 4294626951u, 4288252023u, 4292789424u, 4292935679u, 4278255360u, 4281519410u, 4293325050u,
			4294902015u, 4278190208u, 4289383782u, 4291624960u, 4292040122u, 4292571283u, 4285641532u, 4293814395u,
			4288346624u, 4291613000u, 4286911943u, 4285536537u, 4294639605u, 4292994303u, 4290110719u, 4289584895u,
			4286578688u, 4293326333u, 4278222976u, 4280520299u, 4278232575u, 4278207999u, 4292243674u, 4289390830u,
			4288215960u, 4293848751u, 4287852763u, 4292210687u, 4290370303u, 4282353101u, 4291543295u, 4292714717u,
			4293320880u, 4286578816u, 4278190335u, 4287598524u, 4292962625u, 4279453067u, 4285694202u, 4284523764u,
			4283927342u, 4293850623u, 4281160352u, 4290822336u, 4293643911u, 4291648106u, 4287660144u, 4294638335u,
			4286578432u, 4290019910u, 4287411410u, 4286611456u, 4292394968u, 4282868735u, 4291878976u, 4293821166u,
			4289978101u, 4294967295u, 4294309365u, 4278255615u, 4281519514u
		};
		/// <summary>
		/// Every key is lowercase to match the lowering in FromName. Several names can map to the
		/// same packed value.
		/// </summary>
		private static Dictionary<string, uint> namedColors = new Dictionary<string, uint>(){
			{"transparentblack",0u}, {"transparent",0u}, {"aliceblue",4294965488u}, {"antiquewhite",4292340730u}, {"aqua",4294967040u}, {"aquamarine",4292149119u}, {"azure",4294967280u}, {"beige",4292670965u}, {"bisque",4291093759u}, {"black",4278190080u}, {"blanchedalmond",4291685375u}, {"blue",4294901760u}, {"blueviolet",4293012362u}, {"brown",4280953509u}, {"burlywood",4287084766u}, {"cadetblue",4288716383u}, {"chartreuse",4278255487u}, {"chocolate",4280183250u}, {"coral",4283465727u}, {"cornflowerblue",4293760356u}, {"cornsilk",4292671743u}, {"crimson",4282127580u}, {"cyan",4294967040u}, {"darkblue",4287299584u}, {"darkcyan",4287335168u}, {"darkgoldenrod",4278945464u}, {"darkgray",4289309097u}, {"darkgreen",4278215680u}, {"darkkhaki",4285249469u}, {"darkmagenta",4287299723u}, {"darkolivegreen",4281297749u}, {"darkorange",4278226175u}, {"darkorchid",4291572377u}, {"darkred",4278190219u}, {"darksalmon",4286224105u}, {"darkseagreen",4287347855u}, {"darkslateblue",4287315272u}, {"darkslategray",4283387695u}, {"darkturquoise",4291939840u}, {"darkviolet",4292018324u}, {"deeppink",4287829247u}, {"deepskyblue",4294950656u}, {"dimgray",4285098345u}, {"dodgerblue",4294938654u}, {"firebrick",4280427186u}, {"floralwhite",4293982975u}, {"forestgreen",4280453922u}, {"fuchsia",4294902015u}, {"gainsboro",4292664540u}, {"ghostwhite",4294965496u}, {"gold",4278245375u}, {"goldenrod",4280329690u}, {"gray",4286611584u}, {"green",4278222848u}, {"greenyellow",4281335725u}, {"honeydew",4293984240u}, {"hotpink",4290013695u}, {"indianred",4284243149u}, {"indigo",4286709835u}, {"ivory",4293984255u}, {"khaki",4287424240u}, {"lavender",4294633190u}, {"lavenderblush",4294308095u}, {"lawngreen",4278254716u}, {"lemonchiffon",4291689215u}, {"lightblue",4293318829u}, {"lightcoral",4286611696u}, {"lightcyan",4294967264u}, {"lightgoldenrodyellow",4292016890u}, {"lightgray",4292072403u}, {"lightgreen",4287688336u}, {"lightpink",4290885375u}, {"lightsalmon",4286226687u}, {"lightseagreen",4289376800u}, {"lightskyblue",4294626951u}, {"lightslategray",4288252023u}, {"lightsteelblue",4292789424u}, {"lightyellow",4292935679u}, {"lime",4278255360u}, {"limegreen",4281519410u}, {"linen",4293325050u}, {"magenta",4294902015u}, {"maroon",4278190208u}, {"mediumaquamarine",4289383782u}, {"mediumblue",4291624960u}, {"mediumorchid",4292040122u}, {"mediumpurple",4292571283u}, {"mediumseagreen",4285641532u}, {"mediumslateblue",4293814395u}, {"mediumspringgreen",4288346624u}, {"mediumturquoise",4291613000u}, {"mediumvioletred",4286911943u}, {"midnightblue",4285536537u}, {"mintcream",4294639605u}, {"mistyrose",4292994303u}, {"moccasin",4290110719u}, {"navajowhite",4289584895u}, {"navy",4286578688u}, {"oldlace",4293326333u}, {"olive",4278222976u}, {"olivedrab",4280520299u}, {"orange",4278232575u}, {"orangered",4278207999u}, {"orchid",4292243674u}, {"palegoldenrod",4289390830u}, {"palegreen",4288215960u}, {"paleturquoise",4293848751u}, {"palevioletred",4287852763u}, {"papayawhip",4292210687u}, {"peachpuff",4290370303u}, {"peru",4282353101u}, {"pink",4291543295u}, {"plum",4292714717u}, {"powderblue",4293320880u}, {"purple",4286578816u}, {"red",4278190335u}, {"rosybrown",4287598524u}, {"royalblue",4292962625u}, {"saddlebrown",4279453067u}, {"salmon",4285694202u}, {"sandybrown",4284523764u}, {"seagreen",4283927342u}, {"seashell",4293850623u}, {"sienna",4281160352u}, {"silver",4290822336u}, {"skyblue",4293643911u}, {"slateblue",4291648106u}, {"slategray",4287660144u}, {"snow",4294638335u}, {"springgreen",4286578432u}, {"steelblue",4290019910u}, {"tan",4287411410u}, {"teal",4286611456u}, {"thistle",4292394968u}, {"tomato",4282868735u}, {"turquoise",4291878976u}, {"violet",4293821166u}, {"wheat",4289978101u}, {"white",4294967295u}, {"whitesmoke",4294309365u}, {"yellow",4278255615u}, {"yellowgreen",4281519514u}
		};
	}
}
