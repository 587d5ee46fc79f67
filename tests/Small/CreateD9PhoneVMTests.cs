/*
 * Runs createVirtualDirectory against an IIS configuration kept in a throwaway folder, then reads
 * the result back through a fresh ServerManager. XDG_DATA_HOME points at that folder for the
 * length of the test. The finally block restores the variable and deletes the folder, whether or
 * not the asserts pass.
 */
using System;
using System.IO;
using Microsoft.Web.Administration;
using Xunit;

namespace D9.Tests.Small
{
    public class CreateD9PhoneVMTests
    {
        [Fact]
        public void PhoneSiteGoesUnderD9ERPAndAnExistingPoolStopsARepeat()
        {
            // The IIS stand-in keeps its file under the local application data folder, which
            // Mono takes from XDG_DATA_HOME.
            string saved = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // A new GUID per run keeps the configuration file apart from any other run.
            string root = Path.Combine(Path.GetTempPath(), "iis-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            try
            {
                // The parent application /D9ERP must exist and be committed before the phone
                // application can be added under it.
                using (var iis = new ServerManager())
                {
                    iis.Sites["Default Web Site"].Applications.Add("/D9ERP", "/srv/d9");
                    iis.CommitChanges();
                }

                Assert.Equal(global::D9VM.D9VM.returnValue.success,
                    global::D9VM.D9VM.IISManger.createVirtualDirectory("Default Web Site", "D9ERP", "D9Phone", "/srv/phone"));
                // The second call, with another path, finds the D9Phone pool made by the first
                // call and returns poolExist.
                Assert.Equal(global::D9VM.D9VM.returnValue.poolExist,
                    global::D9VM.D9VM.IISManger.createVirtualDirectory("Default Web Site", "D9ERP", "D9Phone", "/srv/other"));

                // A new ServerManager reads what was committed to the file, not state held by the
                // calls above.
                using (var iis = new ServerManager())
                {
                    Assert.Equal("D9Phone", iis.Sites["Default Web Site"].Applications["/D9ERP/D9Phone"].ApplicationPoolName);
                    Assert.Equal(ManagedPipelineMode.Integrated, iis.ApplicationPools["D9Phone"].ManagedPipelineMode);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", saved);
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
