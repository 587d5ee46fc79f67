/*
 * Abstract base for data-access classes; it implements IDALContext and holds no state of its own.
 */
using StructureMap.Attributes;
using Galbenia.Web.Script;
using D9.Interface.DAL;
using D9.Model;

namespace D9.DAL
{
    public abstract class BaseDAL : IDALContext
    {
        public BaseDAL()
        {
        }
    }
}
