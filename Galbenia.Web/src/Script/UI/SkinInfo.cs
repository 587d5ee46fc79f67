/*
 * Read-only record of a registered skin: its name, owning assembly and path. The path is made to
 * end with "/" unless it is null, so "skins/blue" becomes "skins/blue/".
 */
using System.Reflection;

namespace Galbenia.Web.Script.UI
{
	public class SkinInfo
	{
		public SkinInfo(string skinName, Assembly assembly, string skinPath)
		{
			this.skinName = skinName;
			this.assembly = assembly;
			this.skinPath = (skinPath == null || skinPath.EndsWith("/")) ? skinPath : skinPath + "/";
		}

		public string SkinName
		{
			get { return this.skinName; }
		}

		public Assembly Assembly
		{
			get { return this.assembly; }
		}

		public string SkinPath
		{
			get { return this.skinPath; }
		}

		private string skinName;
		private Assembly assembly;
		private string skinPath;
	}
}
