// Stand-in for Microsoft.Web.Administration's site and application types (IIS configuration):
// the members that the code calls, held by the stand-in ServerManager.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class Site
    {
        internal Site(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ApplicationCollection Applications { get; } = new ApplicationCollection();
    }

    public class SiteCollection : List<Site>
    {
        public Site this[string name]
        {
            get { return Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        internal Site Add(string name)
        {
            var site = new Site(name);
            Add(site);
            return site;
        }
    }

    /// <summary>
    /// An application of a site (the API's Application type; named apart so that it does not clash
    /// with System.Windows.Forms.Application in files that import both namespaces).
    /// </summary>
    public class WebApplication
    {
        internal WebApplication(string path, string physicalPath)
        {
            Path = path;
            PhysicalPath = physicalPath;
        }

        /// <summary>The virtual path inside the site, e.g. "/D9ERP".</summary>
        public string Path { get; private set; }

        public string ApplicationPoolName { get; set; }

        internal string PhysicalPath { get; private set; }
    }

    /// <summary>
    /// Applications of one site by virtual path; a path is matched case-insensitively, as IIS does.
    /// </summary>
    public class ApplicationCollection : List<WebApplication>
    {
        public WebApplication this[string path]
        {
            get { return Find(a => string.Equals(a.Path, path, StringComparison.OrdinalIgnoreCase)); }
        }

        public WebApplication Add(string path, string physicalPath)
        {
            if (this[path] != null)
            {
                throw new InvalidOperationException("Application '" + path + "' already exists.");
            }
            var application = new WebApplication(path, physicalPath);
            Add(application);
            return application;
        }
    }
}
