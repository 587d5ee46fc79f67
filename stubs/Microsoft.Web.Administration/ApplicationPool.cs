// Stand-in for Microsoft.Web.Administration's application pool types (IIS configuration): the
// members that the code calls, held by the stand-in ServerManager.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class ApplicationPoolProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; } = ProcessModelIdentityType.ApplicationPoolIdentity;

        public bool LoadUserProfile { get; set; }
    }

    public class ApplicationPoolDefaults
    {
        public ApplicationPoolProcessModel ProcessModel { get; } = new ApplicationPoolProcessModel();

        public bool Enable32BitAppOnWin64 { get; set; }
    }

    public class ApplicationPool
    {
        internal ApplicationPool(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ManagedPipelineMode ManagedPipelineMode { get; set; }

        public ApplicationPoolProcessModel ProcessModel { get; } = new ApplicationPoolProcessModel();
    }

    /// <summary>
    /// Pools by position or by name; a name is matched case-insensitively, as IIS does.
    /// </summary>
    public class ApplicationPoolCollection : List<ApplicationPool>
    {
        public ApplicationPool this[string name]
        {
            get { return Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public ApplicationPool Add(string name)
        {
            if (this[name] != null)
            {
                throw new InvalidOperationException("Application pool '" + name + "' already exists.");
            }
            var pool = new ApplicationPool(name);
            Add(pool);
            return pool;
        }
    }
}
