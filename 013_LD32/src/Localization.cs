/*
 * Loads every listed language with its story and map-name files, and switches between them. Init
 * reads languages.json, and once it arrives, LoadLanguages fills three lists in parallel, so index
 * i of Languages, Stories and MapNames belongs to the same language. Only the first language's
 * files fire callbacks: its story file passes its result to loadMaps, and its map-name file builds
 * the name table. ApplyLanguage later switches the localizer, story and map names to another index
 * and raises OnApplyLanguage. Loaded reports when every file has finished loading.
 */
using Brivizo;
using Brivizo.IO;
using Brivizo.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LD32
{
    public static class Localization
    {
        public static List<GameLanguage> Languages;
        public static List<FileResult<Brivizo.Text.TextFile>> Stories;
        public static List<FileResult<Brivizo.Text.TextFile>> MapNames;
        public static GameLanguage CurrentLanguage;
        public static event Action<GameLanguage> OnApplyLanguage;
        /// <summary>
        /// Maps each stage key to its display name for the applied language; it is built by
        /// GetMapNames, which must have run before LocalizeMapName is used.
        /// </summary>
        static Dictionary<string, string> currentMapNames;

        public static void Init(ContentManager content, Action<FileResult> loadMaps)
        {
            File.Load<Brivizo.Text.TextFile>($"Content{Platform.PathSeparator}languages.json", x =>
            {
                LoadLanguages(content, ((FileResult<Brivizo.Text.TextFile>)x).Value.Contents, loadMaps);
            });
        }

        static void LoadLanguages(ContentManager content, string languagesJsonRaw, Action<FileResult> loadMaps)
        {
            var json = Brivizo.Serialization.Json.Parse(languagesJsonRaw);
            Languages = new List<GameLanguage>();
            Stories = new List<FileResult<Brivizo.Text.TextFile>>();
            MapNames = new List<FileResult<Brivizo.Text.TextFile>>();
            for (int i = 0; i < json.Count; i++)
            {
                // Each entry of the JSON array is a language code, lower-cased and trimmed before
                // the file names are built; for example, " En " gives uhd_en.csv, story_en.txt and
                // mapnames_en.txt.
                var lang = ((string)json[i]).ToLowerInvariant().Trim();
	            LoadLanguage(content, string.Format("uhd_{0}.csv", lang));
                Stories.Add(
                    File.Load<Brivizo.Text.TextFile>(
                        $"Content{Platform.PathSeparator}" + string.Format("story_{0}.txt", lang), i == 0 ? f => { loadMaps(f); } : (FileLoadedDelegate)null)
                );
                MapNames.Add(File.Load<Brivizo.Text.TextFile>($"Content{Platform.PathSeparator}" + string.Format("mapnames_{0}.txt", lang), i == 0 ? 
                    delegate { GetMapNames(0); }: (FileLoadedDelegate)null));
            }
            // The first listed language becomes current; an empty array makes First throw.
            CurrentLanguage = Languages.First();
        }

        static void GetMapNames(int index)
        {
			currentMapNames = new Dictionary<string, string>();
			var raw = MapNames[index].Value.Contents;
			// Blank lines are dropped, and each remaining line is split at its first colon only,
			// so "stage1: A: B" gives key "stage1" and name "A: B". Lines with no colon or with a
			// blank side are ignored, and a repeated key keeps its last name.
			var lines = raw.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var l in lines)
            {
                var kv = l.Split(new[] { ':' }, 2);

	            if (kv.Length == 2 && !string.IsNullOrWhiteSpace(kv[0]) && !string.IsNullOrWhiteSpace(kv[1]))
	            {
		            currentMapNames[kv[0].Trim()] = kv[1].Trim();
	            }
            }
        }

	    public static string LocalizeMapName(string stage, string defaultName)
        {
            string name;
            return currentMapNames.TryGetValue(stage, out name) ? name: defaultName;
        }

        public static void ApplyLanguage(string name)
        {
            if (name == null)
                return;
            // An unknown name gives null, which the other overload ignores because IndexOf returns
            // -1; names exist only after SetLanguageName has run for a loaded language.
            var lang = Languages.Where(l => l.Name == name).FirstOrDefault();
            ApplyLanguage(language: lang);
        }

        /// <summary>
        /// Expects the story and map-name files at this index to be loaded, since their contents
        /// are read directly.
        /// </summary>
        public static void ApplyLanguage(GameLanguage language)
        {
            var index = Languages.IndexOf(language);
            if (index < 0)
                return;
            CurrentLanguage = Languages[index];
            Localizer.Load(CurrentLanguage);
            Story.Parse(Stories[index].Value.Contents);
            GetMapNames(index);
            OnApplyLanguage?.Invoke(CurrentLanguage);
        }

        static void LoadLanguage(ContentManager content, string file)
        {
            var language = content.LoadLanguage(file);
            // The name is filled in only when the language finishes loading, so name lookups made
            // before then can miss.
            language.OnLoad += a => { SetLanguageName((GameLanguage)a); };
            Languages.Add(language);
        }

        private static void SetLanguageName(GameLanguage lang)
        {
            foreach (var field in lang.Fields)
            {
                // The first field with this key supplies the name, and the search stops there.
                if (field.Field == "LD32.Options.CurrentLanguage")
                {
                    lang.Name = field.Text;
                    break;
                }
            }
        }

        /// <summary>
        /// True only when the language list exists and every language, story and map-name file has
        /// loaded; false while languages.json is still pending.
        /// </summary>
        public static bool Loaded
        {
            get
            {
                if (Languages == null)
                    return false;
                for (int i = 0; i < Languages.Count; i++)
                {
                    if (!Languages[i].Loaded)
                        return false;
                    if (!Stories[i].Loaded)
                        return false;
                    if (!MapNames[i].Loaded)
                        return false;
                }
                return true;
            }
        }
    }
}
