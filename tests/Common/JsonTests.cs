/*
 * Exercises the serialization library end to end. JSON text is parsed into a JsonValue tree,
 * indexed, built by hand and written back. Trees are converted into typed classes by reflection
 * under different member-reflectability defaults, then serialized again. Dynamic maps are written
 * onto existing objects, streaming text and binary writers are read back key by key, and UBJSON is
 * round-tripped under two byte orders. The tests share only MapText and the nested classes, and
 * StreamingTextRoundTrip restores the culture it swaps in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Brivizo.Collections;
using Brivizo.Serialization;
using Brivizo.Serialization.Streaming;
using Xunit;

namespace Brivizo.Tests.Common
{
	public class JsonTests
	{
		/// <summary>
		/// Compact Stringify must reproduce this text byte for byte, so key order, number format,
		/// the escaped quotes and the raw é all fix what the writer emits. "extra" has no MapJson
		/// member, so Convert must skip it, and the ten top-level keys give json.Count of 10.
		/// </summary>
		const string MapText = "{\"width\":3,\"tilewidth\":16,\"name\":\"a \\\"b\\\"é\",\"visible\":true,\"opacity\":0.5,"
			+ "\"layers\":[{\"name\":\"ground\",\"data\":[1,0,2]},{\"name\":\"things\",\"data\":null}],"
			+ "\"properties\":{\"music\":\"x\",\"n\":2,\"list\":[1,\"a\"],\"sub\":{\"k\":false}},\"align\":\"right\",\"mode\":\"hsv\",\"extra\":1}";

		/// <summary>
		/// Filled from "hsv", so enum names are matched without regard to case.
		/// </summary>
		public enum Mode { Rgb, Hsv }

		public class LayerJson
		{
			public string Name { get; set; }
			public ReflectableList<int> Data { get; set; }
		}

		/// <summary>
		/// Keys match properties without regard to case: "tilewidth" fills TileWidth.
		/// </summary>
		[DefaultMemberReflectability]
		public class MapJson
		{
			public int Width { get; set; }
			public int TileWidth { get; set; }
			public string Name { get; set; }
			public bool Visible { get; set; }
			public double? Opacity { get; set; }
			public ReflectableList<LayerJson> Layers { get; set; }
			public ReflectableDict<string, object> Properties { get; set; }
			public TextAlign Align { get; set; }
			public Mode Mode { get; set; }
			/// <summary>
			/// Get-only and computed, so JsonToString leaves it out and Convert has nothing to set.
			/// </summary>
			public int Area { get { return Width * TileWidth; } }
		}

		/// <summary>
		/// Under this default the property Name is filled, but the public field Width stays null.
		/// </summary>
		[DefaultMemberReflectability(MemberReflectability.NoneAndAttributedPropertiesPlusSpecific)]
		public class InfoJson
		{
			public string Name { get; set; }
			public string Width;
		}

		/// <summary>
		/// Only members marked Reflectable are set: Width gets 4 and Name stays null.
		/// </summary>
		[DefaultMemberReflectability(MemberReflectability.Explicit)]
		public class ExplicitJson
		{
			public string Name { get; set; }
			[Reflectable]
			public int Width { get; set; }
		}

		[Fact]
		public void ParseAndStringify()
		{
			var json = Json.Parse(MapText);
			Assert.IsType<JObject>(json);
			Assert.Equal(3, (int)json["width"]);
			Assert.Equal("a \"b\"é", (string)json["name"]);
			Assert.True(json["visible"] == true && json["layers"][0]["name"] == "ground");
			Assert.Equal(3, json["layers"][0]["data"].Count);
			Assert.True(json["layers"][1]["data"].IsNull);
			// Get with true gives a null value for a missing key, where the indexer throws
			// JsonIndexException.
			Assert.True(json.Get("missing", true).IsNull);
			// ContainsKey on an array answers false instead of throwing.
			Assert.False(json["layers"].ContainsKey("name"));
			Assert.Equal(10, json.Count);

			var text = Json.Stringify(json);
			Assert.Equal(MapText, text);
			// Indented output parses back to the same tree; at indent 2 a key three levels deep
			// gets six spaces.
			Assert.Equal(text, Json.Stringify(Json.Parse(Json.Stringify(json, 2))));
			Assert.Contains("\n      \"name\": \"ground\"", Json.Stringify(json, 2));

			// Dict is a property that builds a new empty container on each read, as the NotSame
			// check below shows.
			var built = JsonValue.Dict;
			built["a \"q\""] = 1.5;
			built["list"] = JsonValue.List;
			built["list"].Add("x");
			built["list"].Add(false);
			built["none"] = null;
			built["nan"] = double.NaN;
			// A C# null is stored as JSON null, NaN is also written as null, and quotes inside
			// keys are escaped.
			Assert.Equal("{\"a \\\"q\\\"\":1.5,\"list\":[\"x\",false],\"none\":null,\"nan\":null}", Json.Stringify(built));
			Assert.NotSame(JsonValue.Dict, JsonValue.Dict);
			Assert.Equal("x", built["list"][0].ToString());
			Assert.Equal("\u00e9\n", (string)Json.Parse("\"\\u00e9\\n\""));
		}

		[Fact]
		public void ConvertToTypedObjectAndBack()
		{
			var map = Json.Convert<MapJson>(Json.Parse(MapText));
			Assert.Equal(3, map.Width);
			Assert.Equal(16, map.TileWidth);
			Assert.Equal(0.5, map.Opacity);
			Assert.Equal(new[] { 1, 0, 2 }, map.Layers[0].Data);
			Assert.Null(map.Layers[1].Data);
			// Values under an object-typed dictionary stay untyped: numbers become double, arrays
			// become List<object> and objects become Dictionary<string, object>.
			Assert.Equal(2.0, map.Properties["n"]);
			Assert.Equal(new List<object> { 1.0, "a" }, (List<object>)map.Properties["list"]);
			Assert.Equal(false, ((Dictionary<string, object>)map.Properties["sub"])["k"]);
			// The single word "right" sets the horizontal part of TextAlign; after the round trip
			// the vertical part reads as top.
			Assert.Equal(HAlign.Right, map.Align.Horizontal);
			Assert.Equal(Mode.Hsv, map.Mode);

			var text = Json.JsonToString(map, 0);
			Assert.DoesNotContain("Area", text);
			var again = Json.Convert<MapJson>(Json.Parse(text));
			Assert.Equal(map.Layers[0].Data, again.Layers[0].Data);
			Assert.Equal("right, top", again.Align.ToString());
			Assert.Equal(Mode.Hsv, again.Mode);
			// A second serialization of the reconverted object equals the first, so the typed
			// round trip is stable.
			Assert.Equal(text, Json.JsonToString(again, 0));

			var info = Json.Convert<InfoJson>(Json.Parse("{\"name\":\"n\",\"width\":\"w\"}"));
			Assert.Equal("n", info.Name);
			Assert.Null(info.Width);
			var explicitJson = Json.Convert<ExplicitJson>(Json.Parse("{\"name\":\"n\",\"width\":4}"));
			Assert.Null(explicitJson.Name);
			Assert.Equal(4, explicitJson.Width);
			Assert.Equal(new[] { 1, 2 }, Json.Convert<int[]>(Json.Parse("[1,2]")));
		}

		/// <summary>
		/// DynamicMap.Parse&lt;Door&gt; hands the parsed map to FromDynamicMap, which sets Open
		/// only when the key is present. Speed keeps its initializer of 1, and Stringify writes
		/// both fields under their C# names.
		/// </summary>
		public class Door : IMappable<Door>
		{
			public bool Open;
			public int Speed = 1;

			public Door FromDynamicMap(dynamic map)
			{
				if (DynamicMap.ContainsKey(map, "open"))
					Open = map.open;
				return this;
			}
		}

		public class Settings
		{
			public int width;
			public double scale;
			public string name = "keep";
			public List<int> data = new List<int> { 1 };
			public Settings child;
		}

		[Fact]
		public void DynamicMapOntoObject()
		{
			// With true the result is dynamic: JSON keys read as members, and arrays expose
			// length.
			dynamic data = Json.Parse("{\"width\":3,\"scale\":1.5,\"layers\":[{\"type\":\"tilelayer\"}]}", true);
			int width = data.width;
			Assert.Equal(3, width);
			Assert.Equal(1, data.layers.length);
			Assert.True(data.layers[0].type == "tilelayer");
			Assert.True(DynamicMap.ContainsKey(data, "scale") && data.scale is double);
			object layers = data.layers;
			// ContainsKey on a value that is not an object, here an array, throws.
			Assert.Throws<Exception>(() => DynamicMap.ContainsKey(layers, "type"));

			var settings = new Settings { child = new Settings() };
			// Through ref the existing object is updated in place. 2.0 is narrowed to int 2, the
			// list is replaced, and the existing child receives width 9. name keeps "keep" because
			// its key is absent, and "unknown" is ignored.
			DynamicMap.Parse("{\"width\":2.0,\"scale\":0.5,\"data\":[7,8],\"child\":{\"width\":9},\"unknown\":1}", ref settings);
			Assert.Equal(2, settings.width);
			Assert.Equal(0.5, settings.scale);
			Assert.Equal("keep", settings.name);
			Assert.Equal(new[] { 7, 8 }, settings.data);
			Assert.Equal(9, settings.child.width);

			Door door = DynamicMap.Parse<Door>("{\"open\":true}");
			Assert.True(door.Open);
			var text = DynamicMap.Stringify(door);
			Assert.Equal("{\"Open\":true,\"Speed\":1}", text);
			Assert.Equal(text, Json.Stringify(door.ToJson()));
			Assert.True(JsonValue.Create<Door>(Json.Parse("{\"open\":true}")).Open);
		}

		[Fact]
		public void StreamingTextRoundTrip()
		{
			var writer = new JsonStringWriter();
			writer.BeginWriteObject();
			writer.Write(new ShortArray(new short[] { -2, 300 }), "shorts");
			writer.WriteBinary(new BinaryData(new byte[] { 1, 2, 255 }), "bin");
			writer.Write(1.5, "half");
			writer.Write(7, "seven");
			writer.EndWriteObject();
			// Typed arrays are written as a three-element array of type tag, count and values;
			// binary data goes as Base64 text.
			Assert.Equal("{\"shorts\":[\"fixedArray int16\",2,[-2,300]],\"bin\":[\"fixedArray binary\",3,\"AQL/\"],\"half\":1.5,\"seven\":7}", writer.Contents);

			var reader = new JsonStringReader(writer.Contents);
			var read = new List<string>();
			foreach (var entry in reader.ReadObject())
			{
				switch (entry.Key)
				{
					case "shorts": Assert.Equal(new short[] { -2, 300 }, reader.ReadInt16Array().UnderlyingObject); break;
					case "bin": Assert.Equal(255, reader.ReadBinary()[2]); break;
					case "half": Assert.False(reader.IsInteger()); break;
					// IsInteger only inspects the value, since ReadInt32 after it still returns 7.
					case "seven": Assert.True(reader.IsInteger()); Assert.Equal(7, reader.ReadInt32()); break;
				}
				read.Add(entry.Key);
			}
			Assert.Equal(new[] { "shorts", "bin", "half", "seven" }, read);

			// Skipping steps over empty arrays and objects inside; a fraction read as an integer
			// is cut, whatever the culture's decimal mark.
			var culture = CultureInfo.CurrentCulture;
			// German uses a comma as decimal mark, so reading numbers by the current culture would
			// misread 2.5.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				reader = new JsonStringReader("{\"skip\":[[],{},[{}]],\"n\":2.5,\"s\":\"3.5\"}");
				read.Clear();
				foreach (var entry in reader.ReadObject())
				{
					if (entry.Key == "skip") reader.SkipValue();
					else read.Add(entry.Key + reader.ReadInt32(true));
				}
				// ReadInt32(true) cuts 2.5 to 2 and also reads the string "3.5" as 3.
				Assert.Equal(new[] { "n2", "s3" }, read);
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		[Fact]
		public void BinJsonRoundTrip()
		{
			var stream = new BinaryStream();
			using (var writer = new JsonBinaryWriter(new BinDataStreamWriter(stream, Endian.Little, true)))
			{
				writer.BeginWriteObject();
				writer.Write("text", "s");
				writer.WriteNumber(-70000, "n");
				writer.Write(new[] { 1, 2, 3 }, "ints");
				writer.WriteNull("none");
				writer.EndWriteObject();
			}
			var data = stream.ToBinary();
			Assert.Equal((byte)'H', data[0]);

			using (var reader = new JsonBinaryReader(new BinDataStreamReader(new BinaryStream(data), Endian.Little)))
			{
				var keys = new List<string>();
				foreach (var entry in reader.ReadObject())
				{
					keys.Add(entry.Key);
					if (entry.Key == "s") Assert.Equal("text", reader.ReadString());
					if (entry.Key == "n") Assert.Equal(-70000, reader.ReadNumber());
					if (entry.Key == "ints") Assert.Equal(new[] { 1, 2, 3 }, reader.ReadInt32Array().UnderlyingObject);
					if (entry.Key == "none") Assert.True(reader.IsNull());
				}
				Assert.Equal(new[] { "s", "n", "ints", "none" }, keys);
			}
		}

		[Fact]
		public void UBJsonRoundTrip()
		{
			// The integers 5, -5, 1000 and 100000 and the double 2.5 need different UBJSON number
			// sizes.
			var json = Json.Parse("{\"b\":5,\"s\":-5,\"sh\":1000,\"i\":100000,\"d\":2.5,\"t\":true,\"z\":null,\"str\":\"h\u00e9\",\"a\":[1,[{}],\"x\"]}");
			json["bytes"] = new JArray(new BinaryData(new byte[] { 9, 8 }));
			json["shorts"] = new JArray(new ShortArray(new short[] { -1, 2 }));
			foreach (var settings in new[] { UBJSettings.Default, new UBJSettings { Endian = Endian.Little } })
			{
				var binary = UBJson.ToBinary(json, settings);
				// One-byte markers and values are the same in either byte order: '{' opens the
				// object, 'U' 1 is the uint8 length of key "b", and 'U' 5 is its value.
				Assert.Equal(new byte[] { (byte)'{', (byte)'U', 1, (byte)'b', (byte)'U', 5 }, Enumerable.Range(0, 6).Select(i => binary[i]));
				var back = UBJson.Parse(binary, settings);
				Assert.Equal(Json.Stringify(json), Json.Stringify(back));
				// Binary and short arrays come back as typed arrays, not plain lists.
				Assert.True(back["bytes"].IsUInt8Array && back["shorts"].IsInt16Array);
			}
			// 0.5 is exact in 32 bits, so a value written with Float32Bit reads back equal; Parse
			// accepts null settings.
			var floats = UBJson.Parse(UBJson.ToBinary(Json.Parse("[0.5]"), new UBJSettings { Float32Bit = true }), null);
			Assert.Equal(0.5, (double)floats[0]);
		}

		[Fact]
		public void ErrorsOnBadJsonIndexAndType()
		{
			// Each string breaks one rule: empty input, unclosed object, trailing comma, missing
			// comma, misspelt literal, single quotes, missing colon, a second top-level value, and
			// an unterminated string.
			foreach (var bad in new[] { "", "{", "[1,]", "[1 2]", "tru", "{'a':1}", "{\"a\" 1}", "{} {}", "\"open" })
				Assert.Throws<InvalidJsonException>(() => Json.Parse(bad));

			var json = Json.Parse("{\"s\":\"x\",\"a\":[1],\"o\":{}}");
			Assert.Throws<JsonIndexException>(() => json["missing"]);
			Assert.Throws<JsonIndexException>(() => json["a"][1]);
			Assert.Throws<JsonIndexException>(() => json["a"]["k"]);
			Assert.Throws<JsonIndexException>(() => json["s"].Count);
			Assert.Throws<JsonIndexException>(() => json["o"].Add(1));
			Assert.Throws<JsonIndexException>(() => json[0]);
			// Explicit casts to the wrong kind throw InvalidCastException rather than converting.
			Assert.Throws<InvalidCastException>(() => (int)json["s"]);
			Assert.Throws<InvalidCastException>(() => (bool)json["a"][0]);
			Assert.Throws<InvalidCastException>(() => (string)json["a"]);

			// The message names the member path where conversion failed.
			var error = Assert.Throws<TypeReflectionException>(() => Json.Convert<MapJson>(Json.Parse("{\"layers\":[{\"data\":[\"x\"]}]}")));
			Assert.Contains("MapJson.Layers", error.Message);
			// A numeric string is not converted to int, an unknown enum name fails, and an array
			// cannot fill a class.
			Assert.Throws<TypeReflectionException>(() => Json.Convert<MapJson>(Json.Parse("{\"width\":\"3\"}")));
			Assert.Throws<TypeReflectionException>(() => Json.Convert<MapJson>(Json.Parse("{\"mode\":\"cmyk\"}")));
			Assert.Throws<TypeReflectionException>(() => Json.Convert<MapJson>(Json.Parse("[]")));
			// A lone '#' count marker is rejected, as is a 'C' char marker followed by 200,
			// outside the 0 to 127 range of a UBJSON char.
			Assert.Throws<InvalidJsonException>(() => UBJson.Parse(new BinaryData(new byte[] { (byte)'#' }), null));
			Assert.Throws<InvalidJsonException>(() => UBJson.Parse(new BinaryData(new byte[] { (byte)'C', 200 }), null));
		}
	}
}
