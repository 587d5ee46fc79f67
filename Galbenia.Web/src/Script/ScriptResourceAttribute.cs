using System;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// Custom attribute to mark <evalScript> or <evalReport> resource names for inclusion into this assembly, which is generically called script assembly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ScriptResourceAttribute : Attribute
	{
		/// <summary>
		/// Instantiates a ScriptResource with the given script path and binary path.
		/// </summary>
		public ScriptResourceAttribute(string scriptPath, string binaryPath)
		{
            // Both paths are stored exactly as passed, with no check for null.
            this.scriptPath = scriptPath;
            this.binaryPath = binaryPath;
		}
        private string scriptPath;
        public string ScriptPath
        {
            get { return this.scriptPath; }
        }
        private string binaryPath;
        public string BinaryPath
        {
            get { return this.binaryPath; }
        }
	}
}
