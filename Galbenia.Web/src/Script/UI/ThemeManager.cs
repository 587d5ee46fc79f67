/*
 * Keeps a process-wide registry of skins by name. RegisterTheme turns backslashes into forward
 * slashes, ensures a trailing slash and stores a SkinInfo, and TryGetSkin looks a skin up by exact
 * name.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Reflection;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 主题管理器。
	/// </summary>
	public static class ThemeManager
	{
		static ThemeManager()
		{
			skins = null;
			skins = new Dictionary<string, SkinInfo>();
		}

		/// <summary>
		/// 注册主题。
		/// </summary>
		/// <param name="skinName">皮肤名。</param>
		/// <param name="assembly">皮肤所属的程序集。</param>
		/// <param name="skinPath">皮肤目录。</param>
		public static void RegisterTheme(string skinName, Assembly assembly, string skinPath)
		{
			// Registering a name twice throws ArgumentException from Dictionary.Add. For example,
			// "Skins\Blue" is stored as "Skins/Blue/".
			skinPath = skinPath.Replace('\\', '/');
			if(! skinPath.EndsWith("/"))
				skinPath += "/";
			SkinInfo si = new SkinInfo(skinName, assembly, skinPath);
			skins.Add(skinName, si);
		}

		public static bool TryGetSkin(string skinName, out SkinInfo si)
		{
			return skins.TryGetValue(skinName, out si);
		}

		private static Dictionary<string, SkinInfo> skins;
	}
}
