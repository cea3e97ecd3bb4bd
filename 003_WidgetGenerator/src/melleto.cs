using System;
using Brivizo.Json;
using Brivizo;
using System.IO;
using Exception = System.Exception;
using Ui = WidgetGenerator.Parsing.UiWidget;


namespace WidgetGenerator
{
    /// <summary>
    /// Which list the following command-line words belong to.
    /// </summary>
    enum ArgumentState
    {
        None,
        Assemblies,
        Using
    }

    enum CompilerArgumentState
    {
        None,
        Refs,
        Using,
        Files,
        Directory
    }

}
