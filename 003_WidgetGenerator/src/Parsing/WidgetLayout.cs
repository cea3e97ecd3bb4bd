using System.Collections.Generic;

namespace WidgetGenerator.Parsing
{
    /// <summary>
    /// The root object of a .ui file: the generated class name, its base class (null for
    /// "Widget") and the root widget's dictionary, children included.
    /// </summary>
    public class WidgetJson
    {
        public string Class;
        public string Base;
        public Dictionary<string, object> Properties;
    }
}
