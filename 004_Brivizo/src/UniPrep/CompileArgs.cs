using Brivizo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UniPrep
{
	/// <summary> Delegate for file include resolution </summary>
	/// <param name="args">Preprocessor.CompileArgs being used for the current compilation</param>
	/// <param name="source">Directive argument for the include (surrounding ""s NOT trimmed)</param>
	/// <returns></returns>
	public delegate string ResolveIncludeHandler(CompileArgs args, string source);

	/// <summary> Delegate for file name canonicalization. Used when using 'tool' directive with applications relative to the source file location </summary>
	/// <param name="args">Preprocessor.CompileArgs being used for the current compilation</param>
	/// <param name="source">Path to be made absolute, if it isn't already</param>
	/// <returns></returns>
	public delegate string MakeRelativeHandler(CompileArgs args, string source);

    public delegate void BeginFileIncludeHandler(StringBuilder str, CompileArgs args, int localStartLine, int continuingFromFile);

    public delegate void EndFileIncludeHandler(StringBuilder str, CompileArgs args, int continuedAtLocalLine);

	/// <summary> A struct combining two characters which go together, forming a block, e.g. ( and ) when matching parentheses, or " and " when matching quotes </summary>
	/// <remarks> An implicit cast overload from char allows delimiter pair lists to be initialized with literals, e.g.:
	///	new DelimiterPair('<','>'),
	/// Also allowed are single-character delimiter pairs, e.g.:
	/// (DelimiterPair)'"'
	/// </remarks>
	public struct DelimiterPair
	{
		/// <summary> The left-facing character </summary>
		public readonly char Left;
		/// <summary> The right-facing character </summary>
		public readonly char Right;

		/// <summary> Creates a new delimiter pair </summary>
		/// <param name="left"> The left-facing character </param>
		/// <param name="right"> The right-facing character </param>
		public DelimiterPair(char left, char right) { this.Left = left; this.Right = right; }

		/// <summary> Allows for implicit conversion to a new DelimiterPair from a character </summary>
		/// <param name="c">The character to convert into a DelimiterPair, the new DelimiterPair will consist of c and c</param>
		/// <returns>A new DelimiterPair initialized to c and c</returns>
		public static implicit operator DelimiterPair(char c)
		{
			return new DelimiterPair(c, c);
		}
	}

    public class CompileArgs
    {
		/// <summary> A list of all allowed delimiter pairs, sorted by the order they should be attempted </summary>
		public List<DelimiterPair> AllowedIncludeDelimiters = new List<DelimiterPair>() { '\"', new DelimiterPair('<', '>') };

		/// <summary> A list of defines </summary>
		public List<string> Defines;
		/// <summary> A list of macro definitions </summary>
		public Dictionary<string, MacroParser> Macros;
		/// <summary> Whether to keep blank lines </summary>
		public bool KeepLines;
		/// <summary> An optional macro prefix, if not null, all macros must be prefixed by this string </summary>
		public string Prefix;
		/// <summary> Whether to disable if chunks </summary>
		public bool DisableIf;
		/// <summary> Whether to disable include chunks </summary>
		public bool DisableInclude;
		/// <summary> Whether to disable define and undef chunks </summary>
		public bool DisableDefine;
		/// <summary> Whether to disable comment chunks </summary>
		public bool DisableComment;
		/// <summary> Whether to disable tool chunks </summary>
		public bool DisableTool;
		/// <summary> A list of the absolute paths of files already included </summary>
		public List<string> Files;
        /// <summary> A list of each line of each file currently being included </summary>
        public Stack<int> CurrentLine;
        /// <summary> The index of the file currently being handled </summary>
		public int CurrentFile = -1;
        
		/// <summary> A handler to handle converting path names to resolvable paths </summary>
        public ResolveIncludeHandler OnResolveInclude;
		/// <summary> A handler to handle resolving relative paths </summary>
        public MakeRelativeHandler OnMakeRelative;
        /// <summary> Handler that gets called when a file include starts </summary>
        public event BeginFileIncludeHandler OnBeginInclude;
        /// <summary> Handler that gets called when a file include finishes </summary>
        public event EndFileIncludeHandler OnEndInclude;        

        protected Func<string, string> defaultFileResolver;
        protected Func<string, string> defaultFileRelativizer;

        /// <summary> Sets the default file resolver and relativizer to a known (windows and linux) compatible style</summary>
        protected virtual void SetDefaultFileResolver()
        {
            // Tool chunks are off by default and must be enabled explicitly. Only the relativizer
            // gets a default; defaultFileResolver stays null, so ResolveInclude throws unless
            // OnResolveInclude is set.
            this.DisableTool = true;

            // Make includes relative to the folder of the file currently being handled
            this.defaultFileRelativizer = this.DefaultMakeRelative;
        }

        public CompileArgs()
        {
			this.Defines = new List<string>();
			this.Macros = new Dictionary<string, MacroParser>();
			this.Files = new List<string>();
			this.CurrentLine = new Stack<int>();
			this.SetDefaultFileResolver();
        }

        public CompileArgs(List<string> defines)
        {
            this.Defines = new List<string>();
            this.Macros = new Dictionary<string, MacroParser>();

            // Split defines into simple defines and macros
            if (defines != null)
            {
                foreach (string def in defines)
                {
                    // A value without '=' goes through the macro parser and may itself be a macro
                    // like "F(x) x". "VAR=VALUE" is rejoined with a space into "VAR VALUE". "VAR="
                    // becomes a blank macro, so VAR is replaced by nothing.
                    string[] p = def.Split('=');
                    if (p.Length <= 1)
                    {
                        MacroParser m = new MacroParser(def);
						m.Parse(false);
						if (m.IsDefine)
						{
							if (!Defines.Contains(m.Symbol))
								Defines.Add(m.Symbol);
						}
						else
						{
							Macros[m.Symbol] = m;
						}
                    }
                    else
                    {
                        // Handle defines of the form 'VAR=VALUE'
                        MacroParser m = new MacroParser(string.Join(" ", p));
                        m.Parse(p[1].IsNullOrWhiteSpace());

                        if (m.IsDefine)
                        {
                            if (!Defines.Contains(m.Symbol))
                                Defines.Add(m.Symbol);
                        }
                        else
                        {
                            Macros[m.Symbol] = m;
                        }
                    }
                }
            }

            this.Files = new List<string>();
            this.CurrentLine = new Stack<int>();
			this.SetDefaultFileResolver();
        }

        /// <summary> Processes an include block on str, used by the preprocessor </summary>
        public virtual void PerformInclude(IncludeChunk chunk, StringBuilder str)
        {
            // On the first include, the main file in slot 0 is made absolute and becomes the
            // current file, so relative includes resolve against its folder.
            if (CurrentFile == -1 && Files.Count > 0)
            {
                Files[0] = this.MakeRelative(Files[0]);
                CurrentFile = 0;
            }

            // Save what line we're on in the current file
            CurrentLine.Push(chunk.Line);

            // Get full path of source relative to the folder the current file is in
            int prev = CurrentFile;
            // Resolved before CurrentFile changes, so the path is relative to the including file.
            string source = this.MakeRelative(chunk.Source);

            // Add it to the include list if it doesn't already exist
            if (!Files.Contains(source))
                Files.Add(source);

            // Get the include's file index so that we know when we're working with it... -1 if this is code from the main body
            CurrentFile = Files.IndexOf(source);

            // Add header about include being started
            if (OnBeginInclude != null)
                OnBeginInclude(str, this, 1/*first line*/, prev);

            // Display us in the right directory (the one the included file lives in)
            chunk.PerformInclude(str, this, source);

            // Go back to our old directory
            CurrentFile = prev;

            if (OnEndInclude != null)
                OnEndInclude(str, this, CurrentLine.Pop() + 1);
        }

        public virtual string MakeRelative(string source)
        {
            if (OnMakeRelative != null)
                return OnMakeRelative(this, source);
            if (defaultFileRelativizer == null)
                throw new InvalidOperationException(string.Format("Couldn't resolve include for file '{0}': CompileArgs.OnMakeRelative was null, but defaultFileRelativizer was also null", source));
            return defaultFileRelativizer(source);
        }

        /// <summary> Resolves an include dependent on the args passed into the preprocessor </summary>
        public virtual string ResolveInclude(string source)
		{
			if (OnResolveInclude != null)
				return OnResolveInclude(this, source);
            if (defaultFileResolver == null)
                throw new InvalidOperationException(string.Format("Couldn't resolve include for file '{0}': CompileArgs.OnResolveInclude was null, but defaultFileResolver was also null", source));
			return defaultFileResolver(source);
		}

        private string DefaultMakeRelative(string source)
        {
            if (Files.Count == 0)
                return Platform.GetFullPath(source);
            if (CurrentFile == -1)
                return Platform.GetFullPath(source);
            // The source is combined with the directory of the current file; without files or a
            // current file, it is resolved against the working directory.
            return Platform.GetFullPath(Platform.CombinePaths(Platform.GetDirectory(Platform.GetFullPath(Files[CurrentFile])), source));
        }
    }
}
