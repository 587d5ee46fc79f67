/*
 * Registers DataArchiveBLL with StructureMap under that name. All its behaviour comes from
 * BLLParent over DataArchiveDAL.
 */
using D9.DAL.Master;
using D9.Interface.Model;
using Galbenia.Web.Script;
using StructureMap;
using Galbenia.Configuration;
using StructureMap.Attributes;
using D9.Interface;

namespace D9.BLL.Master
{
    [Pluggable("DataArchiveBLL")]
    [AutoCreateDAL()]
    public class DataArchiveBLL : BLLParent<DataArchiveDAL, IModel>
    {
    }
}
