/*
 * Turns a plain-text script into named sections of lines, then builds the scene list from the
 * section names. Parse must run first, because GetSceneInfo reads the static Text that Parse
 * fills.
 */
using System;
using System.Collections.Generic;
using Brivizo;

namespace LD32
{
    public static class Story
    {
        public static Dictionary<string, List<string>> Text;

        public static void Parse(string story)
        {
            Text = new Dictionary<string, List<string>>();
            // Removing carriage returns lets files with Windows line endings split cleanly on
            // newline.
            story = story.Replace("\r", "");
            var lines = story.Split('\n');
            var curList = new List<string>();
            for(int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                if(line.Trim() == "")
                    continue;
                // The quote check uses the untrimmed line, so an indented quoted line counts as a
                // heading. Any heading starts a new section, and a repeated heading replaces the
                // earlier list.
                if(!line.StartsWith("\""))
                {
                    curList = new List<string>();
                    Text[line.Trim()] = curList;
                }
                else
                    curList.Add(line.Trim('"'));
            }
        }

        public static List<SceneInfo> GetSceneInfo()
        {
            List<SceneInfo> result = new List<SceneInfo>();
            int curFloor = 0;

            foreach(var k in Text.Keys)
            {
                // Keys are never empty because Parse skips blank lines. Only the first digit is
                // read as the floor: with keys 1a, 1b, 2a in that order, only 2a's intermission
                // gets UnlockFloor 2, and floor 1 never gets one.
                if(k[0].IsDigit())
                {
                    var floor = k.Substring(0, 1).ParseInt();
                    var intermission = new SceneInfo(SceneType.Intermission, k);
                    var map = new SceneInfo(SceneType.Map, k);
                    if(floor != curFloor)
                    {
                        curFloor = floor;
                        if(floor > 1)
                            intermission.Extra["UnlockFloor"] = floor;
                    }
                    result.Add(intermission);
                    result.Add(map);
                }
                else
                {
                    // Names are matched ignoring case and surrounding spaces, and any other name
                    // yields no scene.
                    switch(k.Trim().ToLowerInvariant())
                    {
                        case "intro":
                            result.Add(new SceneInfo(SceneType.Intermission, k, new Dictionary<string, object> { { "IsIntro", true } }));
                            break;
                        case "end":
                            result.Add(new SceneInfo(SceneType.Intermission, k, new Dictionary<string, object> { { "IsEnd", true } }));
                            break;
                        case "leadin":
                            result.Add(new SceneInfo(SceneType.Intermission, k, new Dictionary<string, object> { { "LeadIn", true } }));
                            break;
                        case "endgamecredits":
                            result.Add(new SceneInfo(SceneType.CreditSequence, k));
                            break;
                    }
                }
            }

            return result;
        }
    }
}
