/*
 * Creates an IIS application pool and a virtual directory through ADSI DirectoryEntry objects.
 * Every path, schema class, property and method name, and most numbers, come by offset from the
 * two resource readers. createVirtualDirectory computes a pool-exists flag and returns early when
 * it is true. Otherwise it creates and configures the pool, finds the site with
 * GetWebisteDirectory, and adds a directory under each matching child, bound to the pool. The
 * returnValue enum reports the outcome.
 */
using System;
using System.Linq;
using System.DirectoryServices;
using Microsoft.Web.Administration;
using EmbeddedResources;

namespace VirtualDirectories
{
    public class VirtualDirectoryTool
    {
        public VirtualDirectoryTool()
        {
        }

		public class IISManger
		{
		    public IISManger()
		    {
		    }

            /// <summary>
            /// Returns the first root child whose schema class matches a stored name and whose
            /// stored property contains websiteName. It returns null if none matches, which
            /// createVirtualDirectory turns into an early return.
            /// </summary>
            protected static DirectoryEntry GetWebisteDirectory(string websiteName)
			{
				DirectoryEntry root = new DirectoryEntry(ResourceStringReader.ReadString(1));
				foreach (DirectoryEntry entry in root.Children)
				{
					if (entry.SchemaClassName.Equals(ResourceStringReader.ReadString(44)))
					{
						if (entry.Properties[ResourceStringReader.ReadString(69)].Contains(websiteName))
						{
							return entry;
						}
					}
				}
				return null;
			}

            public static returnValue createVirtualDirectory(string SiteName, string entityName, string newEntityName, string path)
            {
                // The flag starts from a table value and is replaced by another table value when a
                // pool with the new name is found. The pool name equals newEntityName, so the pool
                // and the directory share one name.
                bool poolExists = (byte)ResourceIntReader.ReadInt32(0) != 0;
                string poolName = newEntityName;
                DirectoryEntry appPools = new DirectoryEntry(ResourceStringReader.ReadString(96));
                foreach (DirectoryEntry pool in appPools.Children)
                {
                    if (pool.Name.Equals(poolName))
                    {
                        poolExists = (byte)ResourceIntReader.ReadInt32(4) != 0;
                    }
                }
				if (!poolExists)
				{
					// Adds the pool under the pools container, then reopens it at a stored prefix
					// plus its name so its properties can be set.
					new DirectoryEntry(ResourceStringReader.ReadString(96)).Children.Add(poolName, ResourceStringReader.ReadString(157)).CommitChanges();
					string poolPath = ResourceStringReader.ReadString(194) + poolName;
					try
					{
						var newPool = new DirectoryEntry(poolPath);
						newPool.Properties[ResourceStringReader.ReadString(257)].Value = ResourceStringReader.ReadString(300);
						newPool.Properties[ResourceStringReader.ReadString(309)].Value = (ManagedPipelineMode)ResourceIntReader.ReadInt32(8);
						// This change targets the application pool defaults rather than only the
						// new pool, and it is committed before the pool's own changes.
						ServerManager serverManager = new ServerManager();
						serverManager.ApplicationPoolDefaults.Enable32BitAppOnWin64 = ResourceIntReader.ReadInt32(12) != 0;
						serverManager.CommitChanges();
						newPool.Invoke(ResourceStringReader.ReadString(348), null);
						newPool.CommitChanges();
						newPool.Close();
					}
					catch (Exception)
					{
					}
				}
				else
				{
					return (returnValue)ResourceIntReader.ReadInt32(16);
				}
				DirectoryEntry site = GetWebisteDirectory(SiteName);
				if (site != null)
				{
					DirectoryEntry siteRoot = new DirectoryEntry(site.Path + ResourceStringReader.ReadString(363));
					// Each child whose name equals entityName receives a new entry. If no child
					// matches, nothing is added and the method still reaches the final return.
					foreach (DirectoryEntry child in siteRoot.Children)
					{
						if (child.Name == entityName)
						{
							DirectoryEntry virtualDirectory = child.Children.Add(newEntityName, ResourceStringReader.ReadString(374));
							// Property indexes, array sizes, argument positions and their values
							// all come from the integer table, so the argument order of both
							// invoked methods depends on those offsets.
							virtualDirectory.Properties[ResourceStringReader.ReadString(407)][ResourceIntReader.ReadInt32(20)] = path;
							virtualDirectory.Properties[ResourceStringReader.ReadString(416)][ResourceIntReader.ReadInt32(24)] = newEntityName;
							virtualDirectory.CommitChanges();
							object[] createArguments = new object[ResourceIntReader.ReadInt32(28)];
							createArguments[ResourceIntReader.ReadInt32(32)] = ResourceIntReader.ReadInt32(36);
							virtualDirectory.Invoke(ResourceStringReader.ReadString(447), createArguments);
							object[] applicationArguments = new object[ResourceIntReader.ReadInt32(40)];
							applicationArguments[ResourceIntReader.ReadInt32(44)] = ResourceIntReader.ReadInt32(48);
							applicationArguments[ResourceIntReader.ReadInt32(52)] = SiteName;
							applicationArguments[ResourceIntReader.ReadInt32(56)] = ResourceIntReader.ReadInt32(60) != 0;
							virtualDirectory.Invoke(ResourceStringReader.ReadString(466), applicationArguments);
							// The pool binding is set after both invocations and is committed on
							// its own.
							virtualDirectory.Properties[ResourceStringReader.ReadString(487)].Value = poolName;
							virtualDirectory.CommitChanges();
							virtualDirectory.Close();
						}
					}
				}
				else
				{
					return (returnValue)ResourceIntReader.ReadInt32(64);
				}
                return (returnValue)ResourceIntReader.ReadInt32(68);
			}
        }

        /// <summary>
        /// Members are 0, 1 and 2 in declaration order. Callers cast table integers to this type,
        /// so a value outside 0–2 yields an unnamed member.
        /// </summary>
        public enum returnValue
        {
            poolExist,
            entityExist,
            success
        }
    }
}
