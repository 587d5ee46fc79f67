/*
 * Registers the Arap opening-data business object, which reuses every inherited query, save and
 * paging member unchanged.
 */
using D9.Interface.Model;
using D9.Model.OpeningData;
using D9.DAL.OpeningData;

namespace D9.BLL.OpeningData
{
    [StructureMap.Pluggable("Arap")]
    [AutoCreateDAL]
    public class OpeningArapBLL : OpeningDataParent<OpeningArapDAL, OpeningArapModel>
    {

    }
}
