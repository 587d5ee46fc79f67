/*
 * Copies the files matching one pattern from a source directory into a destination. When asked, it
 * recurses into subdirectories under the same names, with a single recursive method doing all the
 * work.
 */
using System.IO;

namespace ElreRia.UpgradePackage.Helpers
{
    /// <summary>
    /// 文件复制
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 把源目录下符合通配符的文件复制到目标目录，目标目录不存在时创建。
        /// </summary>
        /// <param name="sourceDir">源目录</param>
        /// <param name="destDir">目标目录</param>
        /// <param name="searchPattern">文件通配符，如 *.dll</param>
        /// <param name="includeSubDirs">是否连同子目录一起复制</param>
        /// <param name="overwrite">目标已有同名文件时是否覆盖；不覆盖则保留原文件</param>
        public static void CopyFileByType(string sourceDir, string destDir, string searchPattern, bool includeSubDirs, bool overwrite)
        {
            // Creating a directory that already exists does nothing. The destination is created
            // even when no file matches. A missing sourceDir then throws from GetFiles.
            Directory.CreateDirectory(destDir);
            foreach (string file in Directory.GetFiles(sourceDir, searchPattern))
            {
                string target = Path.Combine(destDir, Path.GetFileName(file));
                // When overwrite is false, existing targets are skipped rather than failing. When
                // it is true, File.Copy replaces them.
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, true);
                }
            }
            if (includeSubDirs)
            {
                foreach (string dir in Directory.GetDirectories(sourceDir))
                {
                    // Every subdirectory is mirrored, even one with no matching files, because
                    // each recursive call creates its destination first.
                    CopyFileByType(dir, Path.Combine(destDir, Path.GetFileName(dir)), searchPattern, true, overwrite);
                }
            }
        }
    }
}
