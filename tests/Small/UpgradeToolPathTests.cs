/*
 * Checks Utilities.ClearFolder and Utilities.Copy on a folder tree made for each test. xUnit
 * builds a new instance for each test, so each test gets its own _root. The constructor creates
 * that folder and Dispose deletes it with everything in it.
 */
using System;
using System.IO;
using System.Linq;
using ElreRia.UpgradePackage;
using Xunit;

namespace D9.Tests.Small
{
    public class UpgradeToolPathTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N"));

        public UpgradeToolPathTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ClearFolderKeepsTheFolderAndItsOaAndScriptSubfolders()
        {
            File.WriteAllText(Path.Combine(_root, "web.config"), "x");
            foreach (string name in new[] { "bin", "OA", "xoa", "Script", "scripts" })
            {
                // Each folder holds a subfolder, so clearing has to remove folders that are not
                // empty.
                Directory.CreateDirectory(Path.Combine(_root, name, "inner"));
            }

            Utilities.ClearFolder(_root);

            Assert.Empty(Directory.GetFiles(_root));
            // Ordinal sorting puts upper case first, giving OA, Script, xoa; scripts is removed
            // while xoa is kept.
            Assert.Equal(new[] { "OA", "Script", "xoa" }, Directory.GetDirectories(_root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void CopySkipsAFileWhereTheTargetHasAFolderOfThatName()
        {
            string source = Path.Combine(_root, "src");
            string dest = Path.Combine(_root, "dest");
            Directory.CreateDirectory(Path.Combine(source, "bin"));
            File.WriteAllText(Path.Combine(source, "bin", "a.dll"), "new");
            File.WriteAllText(Path.Combine(source, "System.config"), "new");
            // The target has a folder where the source has a file named System.config, and the
            // copy goes on past it.
            Directory.CreateDirectory(Path.Combine(dest, "System.config"));
            Directory.CreateDirectory(Path.Combine(dest, "bin"));
            File.WriteAllText(Path.Combine(dest, "bin", "a.dll"), "old");

            Utilities.Copy(source, dest);

            // The file in bin is still overwritten, "old" becoming "new".
            Assert.Equal("new", File.ReadAllText(Path.Combine(dest, "bin", "a.dll")));
            Assert.True(Directory.Exists(Path.Combine(dest, "System.config")));
        }
    }
}
