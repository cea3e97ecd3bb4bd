// The tests reach the internal platform parts, e.g. the FNA audio back end and AudioContext.Initialize.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Brivizo.Tests")]
