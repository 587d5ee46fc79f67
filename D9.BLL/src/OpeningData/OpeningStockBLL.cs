/*
 * Handles stock opening data. On top of the shared opening-data members it adds stock lookups by
 * goods and warehouse, and each one makes a single DAL call inside the CreateDbHelper callback and
 * returns the value captured there. Its QueryDetail, unlike the base version, adds no UserID to
 * the hash and returns the DAL's detail data.
 */
using D9.Model.OpeningData;
using D9.DAL.OpeningData;
using D9.Interface.Model;
using Galbenia.Task;
using Galbenia.Web.Script;
using System.Data;
using D9.Common;

namespace D9.BLL.OpeningData
{
    [StructureMap.Pluggable("Stock")]
    [AutoCreateDAL]
    public class OpeningStockBLL : OpeningDataParent<OpeningStockDAL, OpeningStockModel>
    {
        public override IResultData QueryDetail(IHashObject data)
        {
            IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper((db) =>
            {
                // The caller's hash goes to the DAL as given.
                result.Data = DAL.GetDetailData(data);
            });
            return result;
        }

        /// <summary>
        /// 查询仓库期初默认批号
        /// </summary>
        /// <param name="GoodsID"></param>
        /// <param name="WhsID"></param>
        /// <returns></returns>
        public IHashObject GetDefultWhsPt(int GoodsID, int WhsID)
        {
            // Returned as an empty hash if the callback leaves it unassigned; otherwise the DAL's
            // object replaces it.
            IHashObject returndata = new HashObject();
            CreateDbHelper((db) =>
            {
                returndata = DAL.GetWhsPt(GoodsID, WhsID);
            });

            return returndata;
        }

        /// <summary>
        /// 查询库存数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataRow GetStockData(IHashObject param)
        {
            // Stays null unless the DAL supplies a row, so callers must check it before reading
            // columns.
            DataRow dr = null;
            CreateDbHelper((db) =>
            {
                dr = DAL.GetStockData(param);
            });

            return dr;
        }

        /// <summary>
        /// 查询商品是否为系列商品
        /// </summary>
        /// <param name="GoodsID"></param>
        /// <returns></returns>
        public int GetIsSerial(int GoodsID)
        {
            // Returns 0 when the callback does not assign.
            int IsSerial = 0;
            CreateDbHelper((db) =>
            {
                IsSerial = DAL.GetIsSerial(GoodsID);
            });
            return IsSerial;
        }
    }
}
