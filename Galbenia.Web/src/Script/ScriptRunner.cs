/*
 * Runs page scripts into a StringBuilder. Each entry point creates a new Parser and parses a file,
 * an embedded resource or raw text; DoRun then compiles the result and runs it against that
 * parser's context.
 */
namespace Galbenia.Web.Script
{
	using System;
	using System.Text;
	using System.IO;
	using Galbenia.Web.Script.Internal;

	public static class ScriptRunner
	{
		private static void DoRun(IScript script, Parser parser, StringBuilder output)
		{
			// The run uses the script returned by Compile, not the parsed one.
			script = script.Compile();

			script.Run(parser.Context, new HtmlTextWriter(output, true));
		}

		public static void Run(string inputFilename, StringBuilder output)
		{
			// relative path
			if (!Path.IsPathRooted(inputFilename))
			{
				// Relative names resolve against the application base directory, e.g. Pages/a.gspx
				// becomes that directory plus Pages\a.gspx.
				inputFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, inputFilename); // equivalents to "Server.MapPath(inputFilename)";
			}

			Parser parser = new Parser();
			IScript script = parser.Parse(inputFilename);
			DoRun(script, parser, output);
		}

		public static void RunResource(string resourcePath, StringBuilder output)
		{
			Parser parser = new Parser();
			IScript script = parser.ParseResource(resourcePath);
			DoRun(script, parser, output);
		}

		/// <summary>
		/// 将gspx标签像html一样输出。
		/// </summary>
		public static void RunText(string filename, string text, StringBuilder output)
		{
			Parser parser = new Parser();
			parser.Filename = filename;
			IScript script = parser.ParseText(text);
			DoRun(script, parser, output);
		}

		/// <summary>
		/// 将gspx标签转换为html输出。
		/// 这里的text可以包含其它html标签，它们将被原样当作gspx标签输出。
		/// </summary>
		public static string RunText(string filename, string text)
		{
			// Convenience overload that returns the generated HTML as a string.
			StringBuilder sb = new StringBuilder();
			RunText(filename, text, sb);
			return sb.ToString();
		}
	}
}
