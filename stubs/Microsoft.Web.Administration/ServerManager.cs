// Stand-in for Microsoft.Web.Administration.ServerManager (IIS configuration): the members that
// the code calls, over a small XML file instead of IIS's applicationHost.config.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    /// <summary>
    /// Reads the stored configuration when created and writes it back on CommitChanges. With no
    /// stored file it starts as a fresh IIS does: "DefaultAppPool" and "Default Web Site".
    /// </summary>
    public sealed class ServerManager : IDisposable
    {
        private readonly string _path;

        public ServerManager()
        {
            // Kept per user under local application data, so nothing written here reaches IIS,
            // which the real class configures through applicationHost.config.
            _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Microsoft.Web.Administration", "applicationHost.xml");
            ApplicationPoolDefaults = new ApplicationPoolDefaults();
            ApplicationPools = new ApplicationPoolCollection();
            Sites = new SiteCollection();
            if (File.Exists(_path))
            {
                Load(XDocument.Load(_path).Root);
            }
            else
            {
                ApplicationPools.Add("DefaultAppPool");
                Site site = Sites.Add("Default Web Site");
                site.Applications.Add("/", @"%SystemDrive%\inetpub\wwwroot").ApplicationPoolName = "DefaultAppPool";
            }
        }

        public ApplicationPoolDefaults ApplicationPoolDefaults { get; private set; }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        public SiteCollection Sites { get; private set; }

        /// <summary>
        /// May be called again after more changes, whereas the real ServerManager turns read-only
        /// once committed and needs a new instance.
        /// </summary>
        public void CommitChanges()
        {
            var root = new XElement("applicationHost",
                new XElement("applicationPoolDefaults",
                    new XAttribute("enable32BitAppOnWin64", ApplicationPoolDefaults.Enable32BitAppOnWin64),
                    new XAttribute("identityType", ApplicationPoolDefaults.ProcessModel.IdentityType)),
                new XElement("applicationPools", ApplicationPools.Select(p => new XElement("add",
                    new XAttribute("name", p.Name),
                    new XAttribute("managedPipelineMode", p.ManagedPipelineMode),
                    new XAttribute("identityType", p.ProcessModel.IdentityType),
                    new XAttribute("loadUserProfile", p.ProcessModel.LoadUserProfile)))),
                new XElement("sites", Sites.Select(s => new XElement("site",
                    new XAttribute("name", s.Name),
                    s.Applications.Select(a => new XElement("application",
                        new XAttribute("path", a.Path),
                        new XAttribute("applicationPool", a.ApplicationPoolName ?? string.Empty),
                        new XAttribute("physicalPath", a.PhysicalPath)))))));
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            new XDocument(root).Save(_path);
        }

        private void Load(XElement root)
        {
            XElement defaults = root.Element("applicationPoolDefaults");
            ApplicationPoolDefaults.Enable32BitAppOnWin64 = (bool)defaults.Attribute("enable32BitAppOnWin64");
            ApplicationPoolDefaults.ProcessModel.IdentityType = ParseEnum<ProcessModelIdentityType>(defaults.Attribute("identityType"));
            foreach (XElement e in root.Element("applicationPools").Elements("add"))
            {
                ApplicationPool pool = ApplicationPools.Add((string)e.Attribute("name"));
                pool.ManagedPipelineMode = ParseEnum<ManagedPipelineMode>(e.Attribute("managedPipelineMode"));
                pool.ProcessModel.IdentityType = ParseEnum<ProcessModelIdentityType>(e.Attribute("identityType"));
                pool.ProcessModel.LoadUserProfile = (bool)e.Attribute("loadUserProfile");
            }
            foreach (XElement e in root.Element("sites").Elements("site"))
            {
                Site site = Sites.Add((string)e.Attribute("name"));
                foreach (XElement a in e.Elements("application"))
                {
                    site.Applications.Add((string)a.Attribute("path"), (string)a.Attribute("physicalPath"))
                        .ApplicationPoolName = (string)a.Attribute("applicationPool");
                }
            }
        }

        private static T ParseEnum<T>(XAttribute attribute)
        {
            return (T)Enum.Parse(typeof(T), (string)attribute);
        }

        public void Dispose()
        {
        }
    }
}
