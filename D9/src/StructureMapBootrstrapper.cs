/*
 * Adds a scan of the D9 assemblies to the container. ExtBLL.RegistD9Ext can add its own scanning,
 * and LookForRegistries picks up Registry classes in the scanned assemblies.
 */
using D9.Interface;

using D9.BLL;
using D9.BLL.Bill;

using D9.Model;

using D9.Cache;
using D9.DAL;
using StructureMap;
using D9.BLL.Extension;

namespace D9
{
    public class StructureMapBootrstrapper
    {
        public static void Bootstrap(IContainer container)
        {
            container.Configure(x =>
            {
                x.Scan(a =>
                {
                    a.Assembly("D9");
                    a.Assembly("D9.Interface");
                    a.Assembly("D9.BLL");
                    a.Assembly("D9.Model");
                    a.Assembly("D9.Cache");
                    a.Assembly("D9.DAL");
                    ExtBLL.RegistD9Ext(a);
                    a.LookForRegistries();
                });

            });
        }
    }


}
