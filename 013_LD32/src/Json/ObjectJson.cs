/*
 * Holds one placed map object and turns its loose Properties into typed values: switch state,
 * sound, a once flag, target cells, possession, and the EntityType picked from Name and Type. Most
 * getters catch exceptions, such as Properties being null. They log the exception with the object
 * ID and fall back to false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo;
using LD32.Entities;

#pragma warning disable 649, 169

namespace LD32.Json
{
	[DefaultMemberReflectability]
	public class ObjectJson
	{
		string type;

		public string Name { get; set; }
		public int ID { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public ReflectableDict<string, object> Properties { get; set; }

		/// <summary>
		/// Parses "x,y"; the text needs at least two comma-separated parts.
		/// </summary>
		Point GetCoord(string str)
		{
			string[] parts = str.Split(',');
			int x = Calc.ParseInt(parts[0]);
			int y = Calc.ParseInt(parts[1]);
			return new Point(x, y);
		}

		public bool State
		{
			get
			{
				try {
					// Only a string value counts. After trimming and lowercasing, unknown text
					// gives false, as does a missing key.
					if (Properties.TryGetValue("state", out object v) && v is string)
					{
						string strV = (string)v;
						strV = strV.Trim().ToLowerInvariant();
						switch (strV)
						{
							case null:
							case "false":
							case "off":
								return false;
							case "true":
							case "on":
								return true;
						}
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine("Could not parse switch state for entity with ID " + ID + ": " + ex.Message);
				}
				return false;
			}
		}
		public string SwitchSound
		{
			get
			{
				try {
					if (Properties.TryGetValue("sound", out object obj) && obj != null) {
						return obj.ToStringInvariant().Trim();
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine("Could not parse switch sound state for entity with ID " + ID + ": " + ex.Message);
				}
				return null;
			}
		}

		public bool SwitchOnce
		{
			get
			{
				try {
					// Any value that is present counts as true, unless its text is "false" in any
					// case or "0".
					if (Properties.TryGetValue("switchonce", out object v)) {
						if (v.ToString().ToLowerInvariant() == "false" || v.ToString() == "0")
							return false;
						return true;
					}
					return false;
				}
				catch (Exception ex)
				{
					Console.WriteLine("Could not parse switchonce state for entity with ID " + ID + ": " + ex.Message);
				}
				return false;
			}
		}

		/// <summary>
		/// Parses "target" as cells separated by semicolons. A part with a dash names two corners
		/// and adds every cell of that rectangle, row by row. Duplicates are skipped and first
		/// order is kept: "1,2-2,3;1,2" gives (1,2), (2,2), (1,3), (2,3). A parse failure returns
		/// null, while a missing key returns an empty list.
		/// </summary>
		public List<Point> Targets
		{
			get
			{
				try {
					var targets = new List<Point>();

					if (Properties.TryGetValue("target", out object obj) && obj is string) {
						string strObj = (string)obj;

						// Goes from X to Y along the way, add a N-M range by adding a - inbetween
						string[] parts = strObj.Split(';');
						foreach (var p in parts) {
							if (p.IsNullOrEmpty())
								continue;

							if (p.Contains('-')) {
								string[] minmax = p.Split('-');
								if (minmax.Length < 2)
									continue;

								Point min = GetCoord(minmax[0]);
								Point max = GetCoord(minmax[1]);

								for (int y = Math.Min(min.Y, max.Y); y <= Math.Max(min.Y, max.Y); y++)
								for (int x = Math.Min(min.X, max.X); x <= Math.Max(min.X, max.X); x++) {
									Point newP = new Point(x, y);

									if (targets.Contains(newP))
										continue;
									targets.Add(newP);
								}

								continue;
							}

							Point pp = GetCoord(p);
							if (targets.Contains(pp))
								continue;
							targets.Add(pp);
						}
					}
					
					return targets;
				}
				catch (Exception ex)
				{
					Console.WriteLine("Could not parse target for entity with ID " + ID + ": " + ex.Message);
				}
				return null;
			}
		}

		public bool Possessed
		{
			get
			{
				try {
					// Same presence rule as SwitchOnce.
					if (Properties.TryGetValue("possessed", out object v)) {
						if (v.ToString().ToLowerInvariant() == "false" || v.ToString() == "0")
							return false;
						return true;
					}
					return false;
				}
				catch (Exception ex)
				{
					Console.WriteLine("Could not parse possessed state for entity with ID " + ID + ": " + ex.Message);
				}
				return false;
			}
		}

		public string Type
		{
			get
			{
				// A Type set through the setter wins. Otherwise hats read "type", guests read
				// "meeple", and a value that is not a string gives null.
				if (!type.IsNullOrEmpty())
					return type;

				if (Name == "hat")
				{
					if (!Properties.TryGetValue("type", out object obj))
						return null;
					string s = obj as string;
					return s;
				}
				else if (Name == "guest")
				{
					if (!Properties.TryGetValue("meeple", out object obj))
						return null;
					string s = obj as string;
					return s;
				}

				return null;
			}
			set { type = value; }
		}

		/// <summary>
		/// Converts pixel position to 16-pixel tiles: X of 40 gives tile 2.
		/// </summary>
		public int TileX { get { return X / 16; } }
		public int TileY { get { return Y / 16; } }

		public EntityType EntityType
		{
			get
			{
				switch (Name)
				{
					case "player":
						return EntityType.Player;
					case "key":
						return EntityType.Key;
					case "door":
						// A digit picks the variant counted from DoorF1, clamped to five: "3"
						// gives DoorF1+2, and "9" gives DoorF1+4.
						if (Type.IsNullOrEmpty())
							return EntityType.DoorF1;
						return (EntityType)((int)EntityType.DoorF1 + Calc.Clamp(Type[0] - '1', 0, 4));
					case "hat":
						// Letter picks the variant counted from HatA, so 'A' is HatA itself; no
						// clamp, so an empty type throws.
						return (EntityType)((int)EntityType.HatA + (Type.ToUpperInvariant()[0] - 'A'));
					case "guest":
						// Same letter rule as hat, also unclamped: "c" gives GuestA+2.
						return (EntityType)((int)EntityType.GuestA + (Type.ToUpperInvariant()[0] - 'A'));
					case "fab": {
						// No type means FabNone; otherwise a letter is counted from FabA.
						if (Type.IsNullOrEmpty())
							return EntityType.FabNone;
						return (EntityType)(int)((int)EntityType.FabA + (Type.ToUpperInvariant()[0] - 'A'));
					}
					case "switch":
					{
						// Same digit rule as doors, counted from SwitchF1.
						if (Type.IsNullOrEmpty())
							return EntityType.SwitchF1;
						return (EntityType)((int)EntityType.SwitchF1 + Calc.Clamp(Type[0] - '1', 0, 4));
					}
					case "guard":
						return EntityType.Guard;
					case "jailedfab":
						return EntityType.JailedFab;
					case "king":
						return EntityType.King;
					case "queen":
						return EntityType.Queen;
				}

				// Any other name maps to Unknown.
				return EntityType.Unknown;
			}
		}
	}
}
