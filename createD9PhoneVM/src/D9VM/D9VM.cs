/*
 * Creates an IIS application under an existing application of a site, with its own
 * integrated-pipeline pool, through Microsoft.Web.Administration. Changes on the ServerManager are
 * written to the IIS configuration only by CommitChanges, and the manager is disposed afterwards.
 */
using System;
using Microsoft.Web.Administration;

namespace D9VM
{
    /// <summary>
    /// 在IIS站点的应用程序下创建虚拟目录(应用程序)及其应用程序池
    /// </summary>
    public class D9VM
    {
        public class IISManger
        {
            /// <summary>
            /// 在站点SiteName的应用程序entityName下创建应用程序newEntityName，物理路径为path，
            /// 并为其新建同名的应用程序池(集成管道)。
            /// 同名应用程序池已存在时直接返回poolExist，不再创建目录；
            /// 目录已存在时返回entityExist；entityName不存在时只建池，返回success；
            /// 站点不存在时抛出ArgumentException。
            /// </summary>
            public static returnValue createVirtualDirectory(string SiteName, string entityName, string newEntityName, string path)
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    string poolName = newEntityName;
                    // The pool check runs first, so running again after a successful creation
                    // returns poolExist even though the application exists as well.
                    if (serverManager.ApplicationPools[poolName] != null)
                    {
                        return returnValue.poolExist;
                    }
                    Site site = serverManager.Sites[SiteName];
                    if (site == null)
                    {
                        throw new ArgumentException("站点不存在: " + SiteName, "SiteName");
                    }
                    // Slashes are trimmed: entityName "/shop/" and newEntityName "m" give
                    // parentPath "/shop" and newPath "/shop/m".
                    string parentPath = "/" + entityName.Trim('/');
                    string newPath = parentPath + "/" + newEntityName.Trim('/');
                    if (site.Applications[newPath] != null)
                    {
                        return returnValue.entityExist;
                    }
                    // The pool is added before the parent lookup. When the application is added,
                    // its pool name is set to this pool, so both share newEntityName.
                    ApplicationPool pool = serverManager.ApplicationPools.Add(poolName);
                    pool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                    if (site.Applications[parentPath] != null)
                    {
                        site.Applications.Add(newPath, path).ApplicationPoolName = poolName;
                    }
                    // Nothing is written to the IIS configuration until this commit, so an
                    // exception thrown earlier leaves IIS unchanged.
                    serverManager.CommitChanges();
                    return returnValue.success;
                }
            }
        }

        public enum returnValue
        {
            poolExist,
            entityExist,
            success
        }
    }
}
