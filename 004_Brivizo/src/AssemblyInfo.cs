// BinaryData and the other 005 classes compiled here share their internal members with the
// rest of the engine in BrivizoDotNet.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BrivizoDotNet")]
