/*
 * Describes one scene by type and name, plus a string-keyed bag of optional flags. The typed
 * properties each read one flag from that bag and treat a missing or non-bool entry as unset.
 */
using System;
using System.Collections.Generic;

namespace LD32
{
    public class SceneInfo
    {
        public readonly SceneType Type;
        public readonly string Name;
        public readonly Dictionary<string, object> Extra;

        public SceneInfo(SceneType type, string name, Dictionary<string, object> extra = null)
        {
            Type = type;
            Name = name;
            // Extra is never null after construction, so the getters can call TryGetValue without
            // a null check. A dictionary passed in is stored as is, not copied.
            Extra = extra ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Three-state: null means no setting, either because the key is absent or because it holds
        /// a non-bool.
        /// </summary>
        public bool? ShowBea
        {
            get
            {
                object value;
                if(!Extra.TryGetValue("ShowBea", out value))
                    return null;
                if(value is bool)
                    return (bool)value;
                return null;
            }
        }

        public bool AlwaysFade
        {
            get
            {
                object value;
                if(!Extra.TryGetValue("Fade", out value))
                    return false;
                return value is bool && (bool)value;
            }
        }

        public bool IsLeadIn
        {
            get
            {
                object value;
                if(!Extra.TryGetValue("LeadIn", out value))
                    return false;
                return value is bool && (bool)value;
            }
        }
    }
}
