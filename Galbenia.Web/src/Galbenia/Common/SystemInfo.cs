/*
 * Returns the application's base directory from the current AppDomain, with the platform directory
 * separator always on the end.
 */
using System;
using System.IO;

namespace Galbenia.Common
{
    /// <summary>
    /// 运行环境信息
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// 应用程序根目录（站点根目录），以目录分隔符结尾，便于直接拼接相对路径。
        /// </summary>
        public static string AppBasePath
        {
            get
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                // The separator is added only when it is missing, so a base directory that already
                // ends in one does not get it twice.
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    path += Path.DirectorySeparatorChar;
                return path;
            }
        }
    }
}
