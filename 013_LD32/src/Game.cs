/*
 * Drives the whole game: it owns the ordered list of active scenes, updates and renders them each
 * frame, and routes every bound input to them. Control flows from Start (loads saved config, binds
 * input, queues the first scene) into Update, where a pending scene change runs NextScene before
 * input is processed. NextScene maps sceneIndex either to a story entry in sceneInfo (index 0 and
 * up) or to a negative screen code, builds that screen's scenes, then saves config. Unlock flags,
 * unlocked map names, volumes, scale and resolution go to two JSON files through a
 * write-then-rename sequence. Custom map archives swap in their own content manager, animations
 * and tile definitions until DisposeCustomMapSelect restores the base ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.IO.Compression;
using Brivizo;
using Brivizo.Audio;
using Brivizo.Serialization;
using Brivizo.Tweening;
using LD32.Json;
using File = System.IO.File;

namespace LD32
{
	public class Game
	{
		/// <summary>
		/// Window host; graphics, content, input, audio and the font are all reached through it.
		/// </summary>
		Container container;
		/// <summary>
		/// Negative values are screen codes: -1 title, -2 credits, -3 map select, -4 options, -5
		/// custom map list, -6 custom level, -7 map editor, -8 intro video. Starting at -2 means
		/// the first NextScene with no explicit target increments to -1, which shows the title.
		/// </summary>
		int sceneIndex = -2;

		/// <summary>
		/// Active scenes in update and draw order; later entries are drawn over earlier ones.
		/// </summary>
		List<Scene> scenes;
		RNG random = new RNG();

		/// <summary>
		/// Offscreen target every scene draws into before it is stretched to the backbuffer; Update
		/// recreates it when the window size changes.
		/// </summary>
		RenderTarget baseTarget;

		Music currentMusic;

		/// <summary>
		/// Set to request a scene change; Update handles it at the start of the next frame and ORs
		/// in each scene's own NextScene flag.
		/// </summary>
		bool nextScene;
		/// <summary>
		/// Explicit target for the pending change; when null, NextScene just advances sceneIndex by
		/// one.
		/// </summary>
		int? nextSceneIndex;

		bool floor2Unlock;
		bool floor3Unlock;
		bool floor4Unlock;
		bool floor5Unlock;

		List<string> unlockedLevels = new List<string>();

		/// <summary>
		/// Deferred save request set by resolution changes; Update writes config and clears it.
		/// </summary>
		bool writeConfig = false;

		/// <summary>
		/// Zero means automatic scale from window height (see GetScale).
		/// </summary>
		int inGameScale;

		bool unlockAll;

		/// <summary>
		/// Holds either an int floor number or a MapInfo for a custom map pack; DisplayMapSelect
		/// branches on the runtime type.
		/// </summary>
		object mapSelectInfo = 1;
		/// <summary>
		/// Map select for the open custom pack; its Levels list is what customLevelIndex points
		/// into while sceneIndex is -6.
		/// </summary>
		MapSelect customMapSelect;
		int customLevelIndex;

		int selectedIndex;
		List<SceneInfo> sceneInfo;
		/// <summary>
		/// Content manager from a custom archive, or null when the base content is in use; music,
		/// sounds and DisposeCustomMapSelect look here first.
		/// </summary>
		ContentManager audioContent;

		public Game(Container container)
		{
			this.container = container;
			this.scenes = new List<Scene>();

			this.unlockAll = Program.UnlockAll;

			this.sceneInfo = Story.GetSceneInfo();

			this.container.OnResolutionChanged += container_OnResolutionChanged;
		}

		void container_OnResolutionChanged(Brivizo.GameContainer container, int width, int height)
		{
			// Grows the glyph texture for tall backbuffers, one 2048 step per full 1080 rows,
			// capped by the device limit. Example: a 2160-high backbuffer gives multiplier 2 and
			// size 4096 if the device allows it; 900 rows still gives 2048.
			if (Font != null && Font.Manager != null)
			{
				int maxTexSize = Math.Max(2048, this.GraphicsDevice.MaxTextureSize);
				int multiplier = Math.Max(1, this.GraphicsDevice.BackbufferHeight / 1080);
				int size = Math.Min(maxTexSize, 2048 * multiplier);
				Font.Manager.ResizeTexture(size, size);
			}
		}

		/// <summary>
		/// Set by the first Update; the config writers do nothing until then, so loading settings
		/// in Start cannot overwrite the files being read.
		/// </summary>
		bool started;

		public void WriteConfig()
		{
			writeConfig = false;
			WritePersistentConfig();
			WriteSystemConfig();
		}

		/// <summary>
		/// Retries the delete up to ten times, 100 ms apart, because the file may still be held
		/// briefly after the rename; failures after that are ignored.
		/// </summary>
		void TryDelete(string file)
		{
			if (!File.Exists(file))
				return;

			for (int i = 0; i < 10; ++i)
			{
				try
				{
					File.Delete(file);
					break;
				}
				catch
				{
				}
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Writes the JSON to fileNew, moves any current file aside under a unique name, renames
		/// fileNew into place, then deletes the moved copy. If the process stops between steps, the
		/// _new file is still on disk, and Start falls back to it. Each attempt that throws is
		/// logged and retried after 100 ms; the tenth failure rethrows.
		/// </summary>
		public void WriteConfigJson(JsonValue json, string file, string fileNew)
		{
			for (int i = 0; i < 10; ++i)
			{
				try
				{
					// A GUID without dashes makes the side name unique, so an older leftover from
					// a failed delete cannot block the move.
					var newname = Program.OutputPath + Platform.GetFileNameWithoutExtension(file) + "_" + Guid.NewGuid().ToStringInvariant().Replace("-", "") + "." + Platform.GetExtension(file);
					File.WriteAllText(Program.OutputPath + fileNew, Brivizo.Serialization.Json.Stringify(json));
					if (File.Exists(Program.OutputPath + file))
						File.Move(Program.OutputPath + file, newname);
					File.Move(Program.OutputPath + fileNew, Program.OutputPath + file);
					TryDelete(newname);
					Console.WriteLine("Saved config json {0}", file);
				}
				catch (Exception ex)
				{
					Console.WriteLine("Failed to write config json {0}! " + ex.Message, file);
					if (i >= 9)
						throw;
					Thread.Sleep(100);
					continue;
				}
				break;
			}
		}

		public void ClearSaveData()
		{
			// Clears progress in memory, then saves at once so a restart does not reload the old
			// unlocks.
			floor2Unlock = floor3Unlock = floor4Unlock = floor5Unlock = false;
			if (unlockedLevels != null)
				unlockedLevels.Clear();
			WritePersistentConfig();
		}

		public void WritePersistentConfig()
		{
			if (!started)
				return;

			var json = JsonValue.Dict;
			// Language is saved only when one is set with a non-blank name; on read a missing key
			// makes the whole read fail.
			if (Localization.CurrentLanguage != null && !string.IsNullOrWhiteSpace(Localization.CurrentLanguage.Name))
				json["language"] = Localization.CurrentLanguage.Name;

			json["floor2Unlock"] = floor2Unlock;
			json["floor3Unlock"] = floor3Unlock;
			json["floor4Unlock"] = floor4Unlock;
			json["floor5Unlock"] = floor5Unlock;

			var unlocked = JsonValue.List;
			json["unlockedMaps"] = unlocked;
			foreach (var item in this.unlockedLevels)
				if (!string.IsNullOrWhiteSpace(item))
					unlocked.Add(item);

			WriteConfigJson(json, "persistent.json", "persistent_new.json");
		}

		public void WriteSystemConfig()
		{
			if (!started)
				return;

			var json = JsonValue.Dict;
			// Stored as integer steps rather than raw volume: music volume 0.3 becomes 6 (0.3 /
			// 0.05), sound volume 0.7 becomes 7. ReadSystemConfig reverses these factors.
			json["musicVolume"] = Calc.Round(Music.Volume / 0.05);
			json["soundVolume"] = Calc.Round(SFX.Volume / 0.1);
			json["inGameScale"] = inGameScale;
			json["screenState"] = (int)container.ScreenState;
			json["resolution"] = container.Width.ToStringInvariant() + "x" + container.Height.ToStringInvariant();
			WriteConfigJson(json, "system.json", "system_new.json");
		}

		/// <summary>
		/// Any missing key or wrong type throws inside the try and returns false, so Start can try
		/// the fallback file. Values assigned before the failing key stay assigned.
		/// </summary>
		public bool ReadPersistentConfig(string file)
		{
			try
			{
				var json = Brivizo.Serialization.Json.Parse(File.ReadAllText(file));

				JsonValue language = json["language"];
				Localization.ApplyLanguage((string)language);

				floor2Unlock = (bool)json["floor2Unlock"];
				floor3Unlock = (bool)json["floor3Unlock"];
				floor4Unlock = (bool)json["floor4Unlock"];
				floor5Unlock = (bool)json["floor5Unlock"];
				// The HashSet drops duplicate names from the file; blank entries are skipped.
				var unlocked = new HashSet<string>();
				for (int i = 0; i < json["unlockedMaps"].Count; ++i)
				{
					var item = json["unlockedMaps"][i];
					if (!string.IsNullOrWhiteSpace((string)item))
						unlocked.Add((string)item);
				}
				this.unlockedLevels = unlocked.ToList();
			}
			catch
			{
				return false;
			}

			return true;
		}

		public bool ReadSystemConfig(string file)
		{
			try
			{
				var json = Brivizo.Serialization.Json.Parse(File.ReadAllText(file));
				// Steps are clamped to 0..10, so music volume is at most 0.5 and sound volume at
				// most 1.0. Example: a stored 14 clamps to 10, giving music 0.5.
				Music.Volume = Calc.Clamp(Calc.Round((double)json["musicVolume"]), 0, 10) / 20.0;
				Container.VideoContext.MasterVolume = Music.Volume;
				SFX.Volume = Calc.Clamp(Calc.Round((double)json["soundVolume"]), 0, 10) / 10.0;
				inGameScale = Calc.Round((double)json["inGameScale"]);

				// A missing or invalid screenState only leaves state null here; the resolution is
				// then applied with the window's current screen state.
				ScreenState? state = null;

				try
				{
					state = (ScreenState)(int)json["screenState"];
				}
				catch
				{
				}

				// Borderless mode ignores the saved resolution and only switches the screen state.
				if (state != null && state.Value == ScreenState.BorderlessWindow)
					SetFullscreen(state.Value);
				else
					SetResolution((string)json["resolution"], state);
			}
			catch
			{
				return false;
			}

			return true;
		}

		public void Start(TimeSpan gameTime)
		{
			// Makes number conversion culture-independent, so ParseInt on "1280x720" pieces and
			// the config values behave the same on every locale.
			Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

			// The _new file is the copy left by an interrupted WriteConfigJson, used only when the
			// main file is missing or unreadable.
			if (!ReadPersistentConfig(Platform.CombinePaths(Program.OutputPath, "persistent.json")))
				ReadPersistentConfig(Platform.CombinePaths(Program.OutputPath, "persistent_new.json"));
			if (!ReadSystemConfig(Platform.CombinePaths(Program.OutputPath, "system.json")))
				ReadSystemConfig(Platform.CombinePaths(Program.OutputPath, "system_new.json"));

			this.baseTarget = new RenderTarget((int)container.Width, (int)container.Height);

			// Each direction is bound for press (type 0) and release (type 1); MovePlayer casts
			// these ints to PressType and Direction, so the numbers must keep matching those
			// enums' order.
			Input.Bind(GamepadButtons.DPadDown, InputType.Pressed, evt => MovePlayer(evt, 0, 0), BindType.Gamepad);
			Input.Bind(GamepadButtons.DPadUp, InputType.Pressed, evt => MovePlayer(evt, 0, 1), BindType.MoveUp | BindType.Gamepad);
			Input.Bind(GamepadButtons.DPadLeft, InputType.Pressed, evt => MovePlayer(evt, 0, 2), BindType.MoveLeft | BindType.Gamepad);
			Input.Bind(GamepadButtons.DPadRight, InputType.Pressed, evt => MovePlayer(evt, 0, 3), BindType.MoveUp | BindType.MoveLeft | BindType.Gamepad);
			Input.Bind(GamepadButtons.DPadDown, InputType.Released, evt => MovePlayer(evt, 1, 0), BindType.Gamepad);
			Input.Bind(GamepadButtons.DPadUp, InputType.Released, evt => MovePlayer(evt, 1, 1), BindType.MoveUp | BindType.Gamepad);
			Input.Bind(GamepadButtons.DPadLeft, InputType.Released, evt => MovePlayer(evt, 1, 2), BindType.MoveLeft | BindType.Gamepad);
			Input.Bind(GamepadButtons.DPadRight, InputType.Released, evt => MovePlayer(evt, 1, 3), BindType.MoveUp | BindType.MoveLeft | BindType.Gamepad);

			Input.Bind(Key.Down, InputType.Pressed, evt => MovePlayer(evt, 0, 0), BindType.MoveDown);
			Input.Bind(Key.Up, InputType.Pressed, evt => MovePlayer(evt, 0, 1), BindType.MoveUp);
			Input.Bind(Key.Left, InputType.Pressed, evt => MovePlayer(evt, 0, 2), BindType.MoveLeft);
			Input.Bind(Key.Right, InputType.Pressed, evt => MovePlayer(evt, 0, 3), BindType.MoveRight);
			Input.Bind(Key.Down, InputType.Released, evt => MovePlayer(evt, 1, 0), BindType.MoveDown);
			Input.Bind(Key.Up, InputType.Released, evt => MovePlayer(evt, 1, 1), BindType.MoveUp);
			Input.Bind(Key.Left, InputType.Released, evt => MovePlayer(evt, 1, 2), BindType.MoveLeft);
			Input.Bind(Key.Right, InputType.Released, evt => MovePlayer(evt, 1, 3), BindType.MoveRight);
			Input.Bind(Key.S, InputType.Pressed, evt => MovePlayer(evt, 0, 0), BindType.MoveDown);
			Input.Bind(Key.W, InputType.Pressed, evt => MovePlayer(evt, 0, 1), BindType.MoveUp);
			Input.Bind(Key.A, InputType.Pressed, evt => MovePlayer(evt, 0, 2), BindType.MoveLeft);
			Input.Bind(Key.D, InputType.Pressed, evt => MovePlayer(evt, 0, 3), BindType.MoveRight);
			Input.Bind(Key.S, InputType.Released, evt => MovePlayer(evt, 1, 0), BindType.MoveDown);
			Input.Bind(Key.W, InputType.Released, evt => MovePlayer(evt, 1, 1), BindType.MoveUp);
			Input.Bind(Key.A, InputType.Released, evt => MovePlayer(evt, 1, 2), BindType.MoveLeft);
			Input.Bind(Key.D, InputType.Released, evt => MovePlayer(evt, 1, 3), BindType.MoveRight);

			// The same keys are bound a second time with the extra -1 and true arguments, so
			// keyboard movement reaches MovePlayer through both bindings.
			Input.Bind(Key.Down, InputType.Pressed, evt => MovePlayer(evt, 0, 0), BindType.MoveDown, -1, true);
			Input.Bind(Key.Up, InputType.Pressed, evt => MovePlayer(evt, 0, 1), BindType.MoveUp, -1, true);
			Input.Bind(Key.Left, InputType.Pressed, evt => MovePlayer(evt, 0, 2), BindType.MoveLeft, -1, true);
			Input.Bind(Key.Right, InputType.Pressed, evt => MovePlayer(evt, 0, 3), BindType.MoveRight, -1, true);
			Input.Bind(Key.Down, InputType.Released, evt => MovePlayer(evt, 1, 0), BindType.MoveDown, -1, true);
			Input.Bind(Key.Up, InputType.Released, evt => MovePlayer(evt, 1, 1), BindType.MoveUp, -1, true);
			Input.Bind(Key.Left, InputType.Released, evt => MovePlayer(evt, 1, 2), BindType.MoveLeft, -1, true);
			Input.Bind(Key.Right, InputType.Released, evt => MovePlayer(evt, 1, 3), BindType.MoveRight, -1, true);
			Input.Bind(Key.S, InputType.Pressed, evt => MovePlayer(evt, 0, 0), BindType.MoveDown, -1, true);
			Input.Bind(Key.W, InputType.Pressed, evt => MovePlayer(evt, 0, 1), BindType.MoveUp, -1, true);
			Input.Bind(Key.A, InputType.Pressed, evt => MovePlayer(evt, 0, 2), BindType.MoveLeft, -1, true);
			Input.Bind(Key.D, InputType.Pressed, evt => MovePlayer(evt, 0, 3), BindType.MoveRight, -1, true);
			Input.Bind(Key.S, InputType.Released, evt => MovePlayer(evt, 1, 0), BindType.MoveDown, -1, true);
			Input.Bind(Key.W, InputType.Released, evt => MovePlayer(evt, 1, 1), BindType.MoveUp, -1, true);
			Input.Bind(Key.A, InputType.Released, evt => MovePlayer(evt, 1, 2), BindType.MoveLeft, -1, true);
			Input.Bind(Key.D, InputType.Released, evt => MovePlayer(evt, 1, 3), BindType.MoveRight, -1, true);

			Input.Bind(GamepadButtons.Y, InputType.Pressed, Reset, BindType.Reset | BindType.Gamepad);
			Input.Bind(GamepadButtons.X, InputType.Pressed, Undo, BindType.MoveUp | BindType.Reset | BindType.Gamepad);
			Input.Bind(Key.R, InputType.Pressed, Reset, BindType.Reset);
			Input.Bind(Key.U, InputType.Pressed, Undo, BindType.Undo);
			// Any key or button also feeds AnyKey, alongside whatever specific binding it has.
			Input.Bind(GamepadButtons.Any, InputType.Pressed, AnyKey);

			Input.Bind(GamepadButtons.A, InputType.Pressed, Confirm, BindType.MoveLeft | BindType.Reset | BindType.Gamepad);
			Input.Bind(GamepadButtons.Start, InputType.Pressed, Confirm, BindType.MoveLeft | BindType.Reset | BindType.Gamepad);
			Input.Bind(GamepadButtons.B, InputType.Pressed, Cancel, BindType.MoveUp | BindType.MoveLeft | BindType.Reset | BindType.Gamepad);
			Input.Bind(GamepadButtons.Back, InputType.Pressed, Cancel, BindType.MoveUp | BindType.MoveLeft | BindType.Reset | BindType.Gamepad);
			Input.Bind(Key.Any, InputType.Pressed, AnyKey);
			Input.Bind(Key.Enter, InputType.Pressed, Confirm, BindType.Confirm);
			Input.Bind(Key.Space, InputType.Pressed, Confirm, BindType.Confirm);
			Input.Bind(Key.Esc, InputType.Pressed, Cancel, BindType.Cancel);
			Input.Bind(Key.Backspace, InputType.Pressed, Cancel, BindType.Cancel);

			Input.Bind(MouseButtons.Left, InputType.Pressed, MouseDown);
			Input.Bind(MouseButtons.Right, InputType.Pressed, MouseUp);

			Input.Bind(Key.H, InputType.Pressed, ShowChart, BindType.Diagram);
			Input.Bind(GamepadButtons.LeftShoulder, InputType.Pressed, ShowChart, BindType.Diagram | BindType.Gamepad);
			Input.Bind(GamepadButtons.RightShoulder, InputType.Pressed, ShowChart, BindType.Diagram | BindType.Gamepad);
			Input.Bind(Key.F11, InputType.Pressed, Screenshot);
			Input.Gamepad(0).DisplayMappingWarning = true;
			Input.SetDeadzoneProcessing(DeadzoneProcessingStyle.Radial);

			// Queues the first scene change for the first Update; with no target this lands on the
			// title (sceneIndex -2 + 1).
			nextScene = true;
			if (Program.MapArgument != null)
			{
				// Inserting at position 0 shifts every story index up by one for the rest of the
				// run, so index-based lookups must go by sceneInfo, not by fixed numbers.
				sceneInfo.Insert(0, new SceneInfo(SceneType.Map, "_cmdline"));
				nextSceneIndex = 0;
			}

			// Runs after the map argument insert, so a matching skip name wins over the
			// command-line map.
			if (Program.SkipArgument != null)
				for (int i = 0; i < sceneInfo.Count; ++i)
					if (sceneInfo[i].Name == Program.SkipArgument)
					{
						nextSceneIndex = i;
						break;
					}
		}

		/// <summary>
		/// Returns one less than the index of the floor's first scene, because NextScene increments
		/// before use. Example: if "2-1" is at index 10, this returns 9 and the next advance lands
		/// on 10. Floor 1 gives -1 so the advance lands on 0; an unknown floor or missing name
		/// gives -2.
		/// </summary>
		int GetFloorStartIndex(int floor)
		{
			switch (floor)
			{
				case 1:
					return -1;
				case 2:
					for (int i = 0; i < sceneInfo.Count; ++i)
						if (sceneInfo[i].Name == "2-1")
							return i - 1;
					break;
				case 3:
					for (int i = 0; i < sceneInfo.Count; ++i)
						if (sceneInfo[i].Name == "3-1")
							return i - 1;
					break;
				case 4:
					for (int i = 0; i < sceneInfo.Count; ++i)
						if (sceneInfo[i].Name == "4-1")
							return i - 1;
					break;
				case 5:
					for (int i = 0; i < sceneInfo.Count; ++i)
						if (sceneInfo[i].Name == "5-1")
							return i - 1;
					break;
			}
			return -2;
		}

		public void MapSelect(int floor)
		{
			// -3 is the map select screen; mapSelectInfo tells DisplayMapSelect which source to
			// list.
			SkipToScene(-3);
			this.mapSelectInfo = floor;
		}

		public void MapSelect(MapInfo info, int curSel = 0)
		{
			SkipToScene(-3);
			this.mapSelectInfo = info;
			info.PreviousSelectedIndex = curSel;
		}

		/// <summary>
		/// Only repositions the story; a scene change must be requested separately for it to take
		/// effect.
		/// </summary>
		public void StartAtFloor(int floor)
		{
			this.sceneIndex = GetFloorStartIndex(floor);
		}

		public void SkipToScene(int index, int selIndex = 0)
		{
			this.nextScene = true;
			this.nextSceneIndex = index;
			this.selectedIndex = selIndex;
		}

		/// <summary>
		/// In a custom pack, advances to the next level in the pack or returns to the pack's map
		/// select after the last one. In the story, the level scene's flag is set and Update turns
		/// it into an advance of sceneIndex by one.
		/// </summary>
		public void NextLevel(LevelScene scene)
		{
			if (sceneIndex == -6)
			{
				if (customMapSelect != null && customMapSelect.Levels != null)
				{
					if (customLevelIndex + 1 < customMapSelect.Levels.Count)
					{
						// customLevelIndex is read only when NextScene runs on the next frame, so
						// incrementing after the request is fine.
						SkipToScene(-6);
						++customLevelIndex;
					}
					else
						SkipToScene(-3);
				}
			}
			else
				scene.NextScene = true;
		}

		/// <summary>
		/// Returns the game to base content: stops sounds, stops music unless it is the base intro
		/// track (stopAllMusic forces it), disposes the pack's map select or its content manager,
		/// and restores the default animations and tile definitions. Does nothing when no custom
		/// content is loaded.
		/// </summary>
		void DisposeCustomMapSelect(bool stopAllMusic = false)
		{
			if (customMapSelect == null && audioContent == null)
				return;
			SFX.StopAllInstances();
			if (stopAllMusic || currentMusic != Content.LoadMusic("intro", Music))
			{
				Music.StopAllInstances();
				currentMusic = null;
			}
			if (customMapSelect != null)
				customMapSelect.Dispose();
			else if (audioContent is IDisposable)
				((IDisposable)audioContent).Dispose();
			audioContent = null;
			customMapSelect = null;
			Animations.Initialize(Content);
			Maps.CurrentTileDefs = Maps.DefaultTileDefs;
		}

		void NextScene(TimeSpan time)
		{
			// Captured before the scenes are removed so the next intermission can skip its fade-in
			// when one intermission follows another.
			bool wasIntermission = scenes.Count > 0 && scenes[0] is Intermission;
			RemoveAllScenes(true);
			this.sceneIndex++;
			if (nextSceneIndex != null)
				this.sceneIndex = nextSceneIndex.Value;

			// Custom content stays loaded while moving between a pack's map select (-3 with a
			// MapInfo), its levels (-6) and the editor (-7); any other target releases it. The
			// MapInfo map select reloads it itself.
			if ((customMapSelect != null || audioContent != null) && (sceneIndex != -3 || !(mapSelectInfo is MapInfo)))
				if (sceneIndex != -6 && sceneIndex != -7)
					DisposeCustomMapSelect();

			if (sceneIndex == -2)
				DisplayCredits(time);
			else if (sceneIndex == -7)
				StartMapEditor(time);
			else if (sceneIndex == -8)
				ShowIntroVideo(time);
			else if (sceneIndex == -3)
				DisplayMapSelect(time);
			else if (sceneIndex == -4)
				DisplayOptions(time);
			else if (sceneIndex == -5)
				DisplayCustomMaps(time);
			else if (sceneIndex == -6)
				StartLevel(customMapSelect.Levels[customLevelIndex].Json, time);
			else if (sceneIndex >= 0 && sceneIndex < sceneInfo.Count)
			{
				var info = sceneInfo[sceneIndex];

				// Reaching a scene marked UnlockFloor sets that floor's flag; the WriteConfig at
				// the end of this method saves it.
				if (info.Extra.ContainsKey("UnlockFloor"))
				{
					var floor = info.Extra["UnlockFloor"] as int?;
					if (floor != null)
					{
						switch (floor.Value)
						{
							case 2:
								floor2Unlock = true;
								break;
							case 3:
								floor3Unlock = true;
								break;
							case 4:
								floor4Unlock = true;
								break;
							case 5:
								floor5Unlock = true;
								break;
						}
					}
				}

				if (info.Type == SceneType.Intermission)
				{
					if (info.Extra.ContainsKey("IsEnd") && (bool)info.Extra["IsEnd"])
						PlayMusic("gameend");
					else if (!info.IsLeadIn)
						PlayMusic("interlude");
					// Fades out unless the next entry is another plain intermission; a following
					// lead-in or always-fade entry, a non-intermission, or the end of the list all
					// force the fade.
					bool nextIntermissionIsLead = sceneIndex + 1 < sceneInfo.Count && sceneInfo[sceneIndex + 1].IsLeadIn;
					bool nextAlwaysFade = sceneIndex + 1 < sceneInfo.Count && sceneInfo[sceneIndex + 1].AlwaysFade;
					bool fadeOut = nextAlwaysFade || nextIntermissionIsLead || !(sceneIndex + 1 < sceneInfo.Count && sceneInfo[sceneIndex + 1].Type == SceneType.Intermission);
					Console.WriteLine("Starting " + info.Name + " intermission");
					var inter = StartIntermission(info.Name, time, wasIntermission, fadeOut || info.AlwaysFade, info.AlwaysFade, info.IsLeadIn);
					if (inter != null && info.ShowBea != null)
						inter.ShowBea = info.ShowBea.Value;
				}
				else if (info.Type == SceneType.CreditSequence)
				{
					PlayMusic("gameend");
					StartCreditSequence(info, time);
				}
				else
				{
					Console.WriteLine("Starting " + info.Name + " level");
					StartLevel(info.Name, time);
				}
			}
			else
				StartTitle(time);

			// Cleared only after the new scenes were added; a scene that sets NextScene during its
			// first update queues another change for the next frame.
			this.nextScene = false;
			this.nextSceneIndex = null;
			WriteConfig();
		}

		private void StartCreditSequence(SceneInfo info, TimeSpan time)
		{
			// The credit sequence gets its own set of non-interactive level scenes to show, built
			// lazily by GetCreditLevels.
			AddScene(new CreditSequence(info.Name, this, GetScale(), new CommendationScene("1-0", this, null, GetScale(), false) { DisableInput = true }, this.GetCreditLevels()), time);
		}

		IEnumerable<LevelScene> GetCreditLevels()
		{
			yield return new LevelScene("c2", this, null, GetScale(), false) { DisableInput = true };
			yield return new LevelScene("c3", this, null, GetScale(), false) { DisableInput = true };
			yield return new LevelScene("c6", this, null, GetScale(), false) { DisableInput = true };
			yield return new LevelScene("c8", this, null, GetScale(), false) { DisableInput = true };
			yield return new LevelScene("c9", this, null, GetScale(), false) { DisableInput = true };
			yield return new LevelScene("jail", this, null, GetScale(), false) { DisableInput = true };
		}

		void StartTitle(TimeSpan gameTime)
		{
			// Each floor is offered when its unlock flag is set or when unlock-all is on.
			var title = new Title(floor2Unlock || unlockAll, floor3Unlock || unlockAll, floor4Unlock || unlockAll, floor5Unlock || unlockAll, this);
			AddScene(title, gameTime);
		}

		void StartMapEditor(TimeSpan gameTime)
		{
			// The editor always works from the editorbase.zip pack in the content root; its first
			// map becomes a non-interactive preview at fixed scale 2.
			var c = CustomMaps.GetAllMaps(Path.Combine(Content.ContentRoot, "editorbase.zip"), "editorbase.zip");
			DisposeCustomMapSelect(true);
			var levelContent = c.GetContentManager(Content, SFX, Music);
			// A different manager means the pack supplies its own assets, so animations, audio
			// lookups and tile definitions switch to it.
			if (levelContent != Content)
			{
				Animations.Initialize(levelContent);
				this.audioContent = levelContent;
				Maps.CurrentTileDefs = c.TileDefs;
			}
			var preview = new LevelScene(levelContent, c.Maps.First().Value, this, null, null, 2, false) { DisableInput = true, CanReset = false, DisableMenu = true };
			var ed = new MapEditorScene(this, GetScale(), preview);
			AddScene(ed, gameTime);
		}

		public void Quit()
		{
			WriteConfig();
			this.container.Close();
		}

		void DisplayCustomMaps(TimeSpan gameTime)
		{
			// Sorted by file name so the list order, and thus selectedIndex, stays stable between
			// visits.
			var maps = CustomMaps.GetAllInfo().OrderBy(i => i.Filename).ToList();
			CustomMapSelect cms = new CustomMapSelect(this, GetScale(), maps);
			cms.Selected = selectedIndex;
			AddScene(cms, gameTime);
		}

		void DisplayOptions(TimeSpan gameTime)
		{
			var options = new Options(this, GetScale());
			// Converts live volumes back to the 0..10 steps used by the save file; see
			// WriteSystemConfig.
			options.SFXVolume = Calc.Clamp(Calc.Round(SFX.Volume / 0.1), 0, 10);
			options.MusicVolume = Calc.Clamp(Calc.Round(Music.Volume / 0.05), 0, 10);
			options.Resolution = container.Width + "x" + container.Height;
			switch (container.ScreenState)
			{
				case ScreenState.WindowedMode:
				default:
					options.Fullscreen = FullscreenType.Windowed;
					break;
				case ScreenState.FullScreen:
					options.Fullscreen = FullscreenType.Fullscreen;
					break;
				case ScreenState.BorderlessWindow:
					options.Fullscreen = FullscreenType.Borderless;
					break;
			}
			options.InGameScale = inGameScale;
			AddScene(options, gameTime);
		}

		void DisplayMapSelect(TimeSpan gameTime)
		{
			if (mapSelectInfo is int)
			{
				int floor = (int)mapSelectInfo;
				// For a floor, lists every second scene starting just after the floor's first
				// entry, up to the next floor's first entry or the list end. Example: floor 2 with
				// "2-1" at 10 and "3-1" at 20 checks indexes 11, 13, 15, 17, 19. For the last
				// floor, GetFloorStartIndex(floor + 1) is -2, so endIndex is -1 and becomes
				// sceneInfo.Count.
				int startIndex = GetFloorStartIndex(floor) + 1;
				int endIndex = GetFloorStartIndex(floor + 1) + 1;
				if (endIndex < 0)
					endIndex = sceneInfo.Count;
				var levels = new List<MapSelectLevel>();
				for (int i = startIndex + 1; i < endIndex; i += 2)
				{
					var name = sceneInfo[i].Name;
					// Entries with no loaded map data are left out; the first listed position is
					// always unlocked.
					if (Maps.MapData.ContainsKey(name))
						levels.Add(new MapSelectLevel(null, new Level(Content, Maps.MapData[name], null), i == startIndex + 1 || IsLevelUnlocked(name) || unlockAll, name));
				}
				var mapSelect = new MapSelect(null, levels, this, GetScale(), this.Content);
				mapSelect.SwapStyles = false;
				mapSelect.Style = floor - 1;
				AddScene(mapSelect, gameTime);
			}
			else if (mapSelectInfo is MapInfo)
			{
				var path = ((MapInfo)mapSelectInfo).Path;
				var filename = ((MapInfo)mapSelectInfo).Filename;
				var levels = new List<MapSelectLevel>();
				var maps = CustomMaps.GetAllMaps(path, filename);
				var first = true;
				// Releases any earlier pack before loading this one, stopping all music, so two
				// packs never share the swapped-in content.
				DisposeCustomMapSelect(true);
				var content = maps.IsArchive ? maps.GetContentManager(Content, SFX, Music) : Content;
				if (content != Content)
				{
					Animations.Initialize(content);
					this.audioContent = content;
					// A pack without its own tile definitions uses the defaults.
					Maps.CurrentTileDefs = maps.TileDefs ?? Maps.DefaultTileDefs;
				}
				foreach (var item in maps.Maps)
				{
					// In a pack, the first map is always playable; others need their key in
					// unlockedLevels.
					levels.Add(new MapSelectLevel(item.Value, new Level(content, item.Value, item.Key), first || IsLevelUnlocked(item.Key) || unlockAll));
					first = false;
				}
				customMapSelect = new MapSelect(path, levels, this, GetScale(), content);
				customMapSelect.PreviousSelectedIndex = ((MapInfo)mapSelectInfo).PreviousSelectedIndex;
				// Cancel from this screen returns to the custom map list (-5).
				customMapSelect.SourceScene = -5;
				AddScene(customMapSelect, gameTime);
			}
			else
				SkipToScene(-1);
		}

		/// <summary>
		/// Pixel multiplier for drawing scenes. With automatic scale a 1080-high window gives 3
		/// (1080 / 280), and a 720-high window gives 2.
		/// </summary>
		public int GetScale()
		{
			if (inGameScale != 0)
				return inGameScale;
			return container.Height / 280;
		}

		public bool IsLevelUnlocked(string name)
		{
			return unlockedLevels.Contains(name);
		}

		/// <summary>
		/// Jumps to the story entry whose name matches the stage; with no match nothing is queued.
		/// </summary>
		public void StartLevel(MapSelectLevel info)
		{
			for (int i = 0; i < sceneInfo.Count; ++i)
				if (sceneInfo[i].Name == info.Stage)
				{
					SkipToScene(i);
					break;
				}
		}

		/// <summary>
		/// The map select argument is not used; the level is taken from customMapSelect at this
		/// index.
		/// </summary>
		public void StartLevel(MapSelect select, int index)
		{
			customLevelIndex = index;
			SkipToScene(-6);
		}

		void DisplayCredits(TimeSpan gameTime)
		{
			AddScene(new Intermission("Credits", this, true, false, false) { ShowBea = false }, gameTime);
		}

		void ShowIntroVideo(TimeSpan gameTime)
		{
			Music.StopAllInstances();
			AddScene(new VideoScene(this, "intro"), gameTime);
		}

		Intermission StartIntermission(string name, TimeSpan gameTime, bool wasIntermission, bool fadeOut, bool alwaysFadeIn, bool isLeadIn)
		{
			// Fades in unless directly preceded by another intermission; a lead-in or always-fade
			// entry fades in anyway.
			var inter = new Intermission(name, this, alwaysFadeIn || isLeadIn || !wasIntermission, fadeOut, isLeadIn);
			AddScene(inter, gameTime);
			return inter;
		}

		void StartLevel(string name, TimeSpan gameTime)
		{
			// The HUD is added after the level so it draws on top.
			var hud = new Hud(this, 1);
			AddScene(new LevelScene(name, this, hud, GetScale(), true), gameTime);
			AddScene(hud, gameTime);
		}

		/// <summary>
		/// Custom levels load from the pack's content manager, so customMapSelect must be set while
		/// sceneIndex is -6.
		/// </summary>
		void StartLevel(LD32.Json.MapJson json, TimeSpan gameTime)
		{
			var hud = new Hud(this, 1);
			AddScene(new LevelScene(customMapSelect.Content, json, this, hud, null, GetScale(), true), gameTime);
			AddScene(hud, gameTime);
		}

		/// <summary>
		/// Adds the next playable map to unlockedLevels and saves. Custom packs use the next
		/// level's unlock name; the story scans forward from the current index to the first Map
		/// entry, skipping intermissions.
		/// </summary>
		public void UnlockNextLevel()
		{
			if (sceneIndex == -6)
			{
				if (customMapSelect != null && customMapSelect.Levels != null && customLevelIndex + 1 < customMapSelect.Levels.Count)
				{
					var next = customMapSelect.Levels[customLevelIndex + 1].Level.UnlockName;
					if (!unlockedLevels.Contains(next))
						unlockedLevels.Add(next);
					WriteConfig();
				}
			}
			else
			{
				for (int i = sceneIndex + 1; i < sceneInfo.Count; ++i)
				{
					if (sceneInfo[i].Type == SceneType.Map)
					{
						var name = sceneInfo[i].Name;
						if (!unlockedLevels.Contains(name))
							unlockedLevels.Add(name);
						WriteConfig();
						break;
					}
				}
			}
		}

		void Confirm(InputEvent evt)
		{
			ChangeInputDevice(evt);
			// Every scene that accepts input gets the confirm, so overlapping scenes such as a
			// level and its HUD both react.
			foreach (var item in scenes)
			{
				ISceneInput scene = item as ISceneInput;
				if (scene != null && !scene.DisableInput)
					scene.Confirm(evt.GameTime);
			}
		}

		void Cancel(InputEvent evt)
		{
			ChangeInputDevice(evt);
			for (int i = 0; i < scenes.Count; ++i)
			{
				ISceneInput scene = scenes[i] as ISceneInput;
				if (scene != null && !scene.DisableInput)
				{
					// Stops at the first scene that reports it handled cancel, so overlays listed
					// earlier take precedence.
					if (scene.Cancel(evt.GameTime))
						break;
				}
			}
		}

		/// <summary>
		/// Rebuilds the level from scratch rather than rewinding it: all scenes are disposed and a
		/// fresh level and HUD are added, then a reset sound plays. Custom levels are reloaded from
		/// the pack JSON; story levels are reloaded by name.
		/// </summary>
		public void Reset(LevelScene level, TimeSpan gameTime, string sound = null)
		{
			if (sceneIndex == -6)
			{
				var map = customMapSelect.Levels[customLevelIndex].Json;
				RemoveAllScenes(true);
				StartLevel(map, gameTime);
				PlaySound(sound ?? "reset1", true);
			}
			else
			{
				var levelName = level.LevelName;
				RemoveAllScenes(true);
				StartLevel(levelName, gameTime);
				PlaySound(sound ?? "reset1", true);
			}
		}

		void Reset(InputEvent evt)
		{
			ChangeInputDevice(evt);
			// In the editor, reset goes to the editor scene. Elsewhere it resets the first level
			// scene found if it allows resets; with no level scene it acts as cancel.
			if (this.sceneIndex == -7)
			{
				foreach (var scene in scenes)
				{
					if (scene is MapEditorScene)
					{
						((MapEditorScene)scene).Reset(evt.GameTime);
						break;
					}
				}
			}
			else if (this.sceneIndex == -6)
			{
				LevelScene level = null;
				foreach (var scene in scenes)
				{
					level = scene as LevelScene;
					if (level != null)
						break;
				}
				if (level != null)
				{
					if (level.CanReset)
						Reset(level, evt.GameTime);
				}
				else
					Cancel(evt);
			}
			else
			{
				LevelScene level = null;
				foreach (var scene in scenes)
				{
					level = scene as LevelScene;
					if (level != null)
						break;
				}
				if (level != null)
				{
					if (level.CanReset)
						Reset(level, evt.GameTime);
				}
				else
					Cancel(evt);
			}
		}

		void Undo(InputEvent evt)
		{
			ChangeInputDevice(evt);
			foreach (var scene in scenes)
			{
				LevelScene level = scene as LevelScene;
				if (level != null)
				{
					ISceneInput sinput = level as ISceneInput;
					// Only the first level scene that accepts input and allows resets undoes, so
					// one key press never undoes twice.
					if (sinput != null && !sinput.DisableInput && level.CanReset)
					{
						level.Undo();
						break;
					}
				}
			}
		}

		void AnyKey(InputEvent evt)
		{
			ChangeInputDevice(evt);
			foreach (var item in scenes)
			{
				ISceneInput scene = item as ISceneInput;
				if (scene != null && !scene.DisableInput)
					scene.AnyKey(evt.GameTime);
			}
		}

		/// <summary>
		/// Mouse events do not switch the controller type, unlike the other handlers.
		/// </summary>
		void MouseDown(InputEvent evt)
		{
			foreach (var item in scenes)
			{
				ISceneInput scene = item as ISceneInput;
				if (scene != null && !scene.DisableInput)
					scene.MouseDown(evt.GameTime);
			}
		}

		void MouseUp(InputEvent evt)
		{
			foreach (var item in scenes)
			{
				ISceneInput scene = item as ISceneInput;
				if (scene != null && !scene.DisableInput)
					scene.MouseUp(evt.GameTime);
			}
		}

		/// <summary>
		/// type and direction come from the bindings in Start: type 0 press, 1 release; direction 0
		/// down, 1 up, 2 left, 3 right.
		/// </summary>
		void MovePlayer(InputEvent evt, int type, int direction)
		{
			ChangeInputDevice(evt);
			foreach (var item in scenes)
			{
				ISceneInput scene = item as ISceneInput;
				if (scene != null && !scene.DisableInput)
					scene.Move((Direction)direction, (PressType)type, evt.GameTime);
			}
		}

		void ShowChart(InputEvent evt)
		{
			ChangeInputDevice(evt);
			foreach (var item in scenes)
			{
				ISceneInput scene = item as ISceneInput;
				if (scene != null && !scene.DisableInput)
					scene.Help(evt.GameTime);
			}
		}

		bool screenshot;
		void Screenshot(InputEvent evt)
		{
			this.screenshot = true;
		}

		/// <summary>
		/// Null events, such as ones raised from code, leave the controller type unchanged.
		/// </summary>
		public void ChangeInputDevice(InputEvent e)
		{
			if (e == null)
				return;
			ChangeInputDevice(e.Device, e.Gamepad);
		}

		/// <summary>
		/// Picks the controller type by checking the vendor string first, then a fixed list of
		/// device GUIDs, then the platform name, and uses the first match. Mouse input selects the
		/// default type; keyboard input changes nothing.
		/// </summary>
		public void ChangeInputDevice(InputDevice device, Gamepad gamepad)
		{
			if (device == InputDevice.Mouse)
				Engine.SwitchControllerType(InputCategory.XBox360);
			else if (device == InputDevice.Gamepad && gamepad != null)
			{
				switch (gamepad.Vendor)
				{
					case "Microsoft":
						Engine.SwitchControllerType(InputCategory.XBox360);
						return;
					case "SNES USB":
						Engine.SwitchControllerType(InputCategory.SuperNES);
						return;
					case "Nintendo":
						Engine.SwitchControllerType(InputCategory.SuperNES);
						return;
					case "Sony":
						Engine.SwitchControllerType(Platform.OS == "PS Vita" ? InputCategory.PSVita : InputCategory.PlayStation4);
						return;
				}

				switch (gamepad.Guid)
				{
					case "83056020":
					case "8f0e1330":
					case "100801e5":
					case "79001100":
					case "9b280300":
						Engine.SwitchControllerType(InputCategory.SuperNES);
						return;
				}

				switch (Platform.OS)
				{
					case "Windows":
						Engine.SwitchControllerType(InputCategory.XBox360);
						break;
					case "Mac OS X":
						Engine.SwitchControllerType(InputCategory.XBox360);
						break;
					case "Linux":
						Engine.SwitchControllerType(InputCategory.XBox360);
						break;
					case "Switch":
						Engine.SwitchControllerType(InputCategory.SuperNES);
						break;
					case "Xbox 360":
						Engine.SwitchControllerType(InputCategory.XBox360);
						break;
					case "Xbox One":
						Engine.SwitchControllerType(InputCategory.XBox360);
						break;
					case "PlayStation 4":
						Engine.SwitchControllerType(InputCategory.PlayStation4);
						break;
					case "PlayStation 3":
						Engine.SwitchControllerType(InputCategory.PlayStation4);
						break;
					case "PS Vita":
						Engine.SwitchControllerType(InputCategory.PSVita);
						break;
					default:
						Engine.SwitchControllerType(InputCategory.XBox360);
						break;
				}
			}
		}

		public Container Container
		{
			get
			{
				return container;
			}
		}

		public GraphicsDevice GraphicsDevice
		{
			get
			{
				return container.GraphicsDevice;
			}
		}

		public ContentManager Content
		{
			get
			{
				return container.Content;
			}
			set
			{
				this.container.Content = value;
			}
		}

		public SpriteFont Font
		{
			get
			{
				return container.Font;
			}
		}

		public InputHandler Input
		{
			get
			{
				return container.Input;
			}
		}

		public AudioManager Music
		{
			get
			{
				return container.Music;
			}
		}

		public AudioManager SFX
		{
			get
			{
				return container.SFX;
			}
		}

		public void AddScene(Scene scene, TimeSpan gameTime)
		{
			Console.WriteLine("Adding scene " + scene);
			scenes.Add(scene);
			scene.Start(gameTime);
		}

		/// <summary>
		/// Inserting at the front makes the scene update and draw before all others, so it appears
		/// underneath them.
		/// </summary>
		public void InsertScene(Scene scene, TimeSpan gameTime)
		{
			Console.WriteLine("Inserting scene " + scene);
			scenes.Insert(0, scene);
			scene.Start(gameTime);
		}

		public void InsertSceneAfter(Scene scene, TimeSpan gameTime, Scene afterScene)
		{
			Console.WriteLine("Inserting scene " + scene + " after scene " + afterScene);
			// If afterScene is not in the list, IndexOf gives -1 and the scene goes to the front.
			int index = scenes.IndexOf(afterScene);
			scenes.Insert(index + 1, scene);
			scene.Start(gameTime);
		}

		public void RemoveScene(Scene scene, bool dispose)
		{
			Console.WriteLine("Removing scene " + scene + (dispose ? " (disposing)" : ""));
			scenes.Remove(scene);
			if (dispose)
				scene.Dispose();
		}

		/// <summary>
		/// Always removes index 0, so each removal shifts the rest down until the list is empty.
		/// </summary>
		public void RemoveAllScenes(bool dispose)
		{
			while (scenes.Count > 0)
				RemoveScene(scenes[0], dispose);
		}

		public TimeSpan FrameTime { get; set; }

		public void Update(TimeSpan gameTime, TimeSpan elapsed)
		{
			this.FrameTime = Platform.Time;
			// Set before the writeConfig check below, so a save requested during loading runs on
			// this first frame.
			started = true;
			if (baseTarget.Width != container.Width || baseTarget.Height != container.Height)
			{
				baseTarget.Dispose();
				this.baseTarget = new RenderTarget((int)container.Width, (int)container.Height);
			}

			if (writeConfig)
				WriteConfig();

			// On a transition frame input is not processed, so key presses cannot reach scenes
			// that are about to be torn down.
			if (nextScene)
				NextScene(gameTime);
			else
				Input.ProcessInput(gameTime);

			Tween.Update(gameTime, Platform.Time);

			// Iterates over a copy because a scene's update may add or remove scenes, which would
			// break enumeration of the live list.
			var sceneList = new List<Scene>(this.scenes);
			foreach (var scene in sceneList)
			{
				scene.Update(gameTime);
				nextScene |= scene.NextScene;
			}
		}

		public void Render(SpriteBatch batch, TimeSpan gameTime, TimeSpan elapsed)
		{
			// Each scene draws into the top-left (width / scale) x (height / scale) region of the
			// shared target, which is then stretched over the full backbuffer. Example: a
			// 1920x1080 window at scale 3 draws into 640x360 and is blown up three times. The
			// target is cleared per scene, so layers combine only in the backbuffer.
			foreach (var scene in scenes)
			{
				GraphicsDevice.SetRenderTarget(baseTarget);
				GraphicsDevice.Viewport = new Rectangle(0, 0, baseTarget.Width / scene.Scale, baseTarget.Height / scene.Scale);
				GraphicsDevice.Clear(Color.TransparentBlack, ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer);

				scene.Render(batch, gameTime);

				GraphicsDevice.SetRenderTarget(null);
				GraphicsDevice.Viewport = new Rectangle(0, 0, GraphicsDevice.BackbufferWidth, GraphicsDevice.BackbufferHeight);
				batch.Begin(sortMode: BatchSortMode.Deferred, filter: scene.Filter);
				batch.DrawSrc(baseTarget, new Rectangle(0, 0, baseTarget.Width / scene.Scale, baseTarget.Height / scene.Scale), new Rectangle(0, 0, GraphicsDevice.BackbufferWidth, GraphicsDevice.BackbufferHeight), scene.SceneColor);
				batch.End();
			}

			this.screenshot = false;
		}

		public void PlayMusic(string music, bool loops = true)
		{
			Music m = null;
			try
			{
				// Pack audio is tried first when a pack is loaded; a load failure is logged and
				// leaves m null.
				m = (audioContent ?? Content).LoadMusic(music, Music);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Failed to play music '" + music + "': " + ex.Message);
			}
			// Requesting the current track does nothing, so it keeps playing without restarting. A
			// null result still stops whatever was playing.
			if (currentMusic != m)
			{
				Music.StopAllInstances();
				if (m != null)
				{
					try
					{
						m.Play(1, loops);
					}
					catch (Exception ex)
					{
						Console.WriteLine("Failed to play music '" + music + "': " + ex.Message);
					}
				}
				currentMusic = m;
			}
		}

		public void PlaySound(string sound, bool shift = true)
		{
			// Adds a random pitch rise of up to 0.1, e.g. a pitch of 1.07, so repeated sounds vary
			// slightly; shift false plays at pitch 1.
			var shiftup = shift ? random.NextDouble() * 0.1 : 0;
			(audioContent ?? Content).LoadSound(sound, SFX).Play(1, 1 + shiftup, 0);
		}

		public void SetMusicVolume(int volume)
		{
			// Takes a 0..10 step: 6 gives music volume 0.3, which also sets the video master
			// volume.
			Music.Volume = Calc.Clamp(volume, 0, 10) / 20.0;
			Container.VideoContext.MasterVolume = Music.Volume;
			WriteConfig();
		}

		public void SetSFXVolume(int volume)
		{
			SFX.Volume = Calc.Clamp(volume, 0, 10) / 10.0;
			WriteConfig();
		}

		int ParseInt(string token)
		{
			return Convert.ToInt32(token);
		}

		/// <summary>
		/// Expects "WIDTHxHEIGHT", e.g. "1280x720"; a null state keeps the current screen mode.
		/// Malformed text or a failing resolution change is ignored, and nothing is saved.
		/// </summary>
		public void SetResolution(string res, ScreenState? state)
		{
			try
			{
				var split = res.Split('x');
				int width = ParseInt(split[0]);
				int height = ParseInt(split[1]);
				if (state != null)
					container.SetResolution(state.Value, width, height);
				else
					container.SetResolution(container.ScreenState, width, height);
				// Saved on the next Update rather than at once, and only after the first Update
				// has run.
				writeConfig = true;
			}
			catch
			{
			}
		}

		public void SetFullscreen(ScreenState state)
		{
			container.SetResolution(state);
			writeConfig = true;
		}

		public void SetScale(int scale)
		{
			inGameScale = scale;
			WriteConfig();
		}

		/// <summary>
		/// Releases pack content and saves config before disposing the render target and scenes.
		/// Afterwards it deletes top-level .tmp files in the temp folder, skipping any that cannot
		/// be deleted.
		/// </summary>
		public void Exit()
		{
			Music.StopAllInstances();
			SFX.StopAllInstances();
			DisposeCustomMapSelect(true);
			WriteConfig();
			baseTarget.Dispose();
			RemoveAllScenes(true);
			Console.WriteLine("Cleaning up temp");
			if (Directory.Exists(Program.TempPath))
			{
				foreach (var item in Directory.EnumerateFiles(Program.TempPath, "*.tmp", SearchOption.TopDirectoryOnly))
				{
					try
					{
						File.Delete(item);
					}
					catch
					{
					}
				}
			}
		}
	}
}
