/*
 * Business logic for goods records, built on a ProduceInfoDAL reached through the inherited DAL
 * property. Add, Update and Delete open a transaction on DAL.Db and run the main write, then the
 * custom-data write. They commit only when both report success and roll back otherwise. The lookup
 * methods hand a delegate to the inherited CreateDbHelper and copy the DAL result out through a
 * captured local. PageDataSource routes paged queries through QueryData.
 */
using System;
using System.Web.Script.Serialization;
using Galbenia.Web;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo.ProduceInfo;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using StructureMap;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// 商品表
    /// </summary>
    [Pluggable("ProductInfo")]
    [AutoCreateDAL]
    public class ProductInfo : BaseInfoParent<ProduceInfoDAL, ProductModel>
    {
        /// <summary>
        /// The row save and SaveCustomData share one transaction. SaveCustomData runs only after
        /// SaveData succeeds and writes into the same resultData, so a failure in either step rolls
        /// both back.
        /// </summary>
        override public void Add(ProductModel model, ref IResultData result)
        {
            DAL.Db.BeginTransaction();
            IResultData resultData = DAL.SaveData(model);
            if (resultData.IsSuccess)
                SaveCustomData(model, ref resultData);
            if (resultData.IsSuccess)
            {
                DAL.Db.CommitTransaction();
                result.IsSuccess = true;
            }
            else
            {
                DAL.Db.RollbackTransaction();
                result.IsSuccess = false;
                // On failure only the inner result's CustomData is copied to the caller's result,
                // which carries the DAL's error detail out. The caller's Data is left as it was.
                result.CustomData = resultData.CustomData;
            }
        }

        /// <summary>
        /// Same flow as Add, with UpDateData as the first step; the custom-data write runs only
        /// when the update succeeded.
        /// </summary>
        override public void Update(ProductModel model, ref IResultData result)
        {

            DAL.Db.BeginTransaction();
            IResultData resultData = DAL.UpDateData(model);
            if (resultData.IsSuccess)
                SaveCustomData(model, ref resultData);
            if (resultData.IsSuccess)
            {
                DAL.Db.CommitTransaction();
                result.IsSuccess = true;
            }
            else
            {
                DAL.Db.RollbackTransaction();
                result.IsSuccess = false;
                result.CustomData = resultData.CustomData;
            }
        }

        override public void Print(IHashObject model, ref IResultData result)
        {
            throw new NotImplementedException();
        }

        override public void QueryData<T>(T queryFilter, ref IResultData result)
        {
            // The filter is cast with as, so a filter that is not a HashObject is passed to
            // GetData as null.
            HashObject parm = queryFilter as HashObject;
            result.Data = DAL.GetData(parm);
        }

        override public SpPagerDataSource PageDataSource<T>(T _params)
        {
            // QueryData is the callback the pager source uses to fetch rows, so paged and unpaged
            // queries share the GetData path.
            return new TypeSpPagerSource(_params, QueryData);
        }

        /// <summary>
        /// Unlike Add and Update, this replaces the caller's result with the object DAL.Delete
        /// returns. DeleteCustomData then writes into that same object by ref, and no CustomData is
        /// copied here.
        /// </summary>
        override public void Delete(ProductModel model, ref IResultData result)
        {
            DAL.Db.BeginTransaction();
            result = DAL.Delete(model.GoodsID);
            if (result.IsSuccess)
                DeleteCustomData(model.GoodsID, ref result);
            if (result.IsSuccess)
            {

                // Commit and rollback are guarded by HasBegunTransaction, so neither is called if
                // the transaction is not open at this point.
                if (DAL.Db.HasBegunTransaction)
                    DAL.Db.CommitTransaction();
                result.IsSuccess = true;
            }
            else
            {
                if (DAL.Db.HasBegunTransaction)
                    DAL.Db.RollbackTransaction();
                result.IsSuccess = false;
            }
        }

        override public void IsOperability<T>(int isEnable, T OperaData, ref IResultData result)
        {
            // Convert.ToInt32 accepts a number or a numeric string. A null becomes 0, and a
            // non-numeric string throws FormatException before the DAL is reached.
            int goodsID = Convert.ToInt32(OperaData);
            result.IsSuccess = DAL.ChangeState(isEnable, goodsID);
            // Only the failure path sets CustomData, with a fixed message for the caller to show.
            if (!result.IsSuccess)
                result.CustomData = "操作失败，请重试";
        }
        /// <summary>
        /// 显示货品
        /// </summary>
        public IHashObject GetFromData(int GoodsID, string type)
        {
            // Shared by the lookups below: start from an empty default and assign the DAL result
            // inside the CreateDbHelper delegate through the captured local. The method returns
            // whatever the local holds afterwards, so the default comes back if the delegate never
            // assigns it.
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.GetFromData(GoodsID, type);
            });
            return result;
        }
        /// <summary>
        /// 检查货品是否有批次属性
        /// </summary>
        public bool CheckCostMethod(int goodsID)
        {
            // Defaults to false if the delegate does not assign a result.
            bool result = false;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.CheckCostMethod(goodsID);
            });
            return result;
        }
        /// <summary>
        /// 检查货品是否为服务类商品
        /// </summary>
        public bool CheckServiceGoods(int goodsID)
        {
            bool result = false;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.CheckServiceGoods(goodsID);
            });
            return result;
        }
        public System.Data.DataTable GetPriceInfo()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                dt = DAL.GetPriceInfo();
            });
            return dt;
        }
        public IHashObject GetPriceHasDisplay()
        {
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.GetPriceHasDisplay();
            });
            return result;
        }
        public IHashObject GetGraph(int GraphID)
        {
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.GetGraph(GraphID);
            });
            return result;
        }
        /// <summary>
        /// 商品图片（开单与资料页面共用的查询）
        /// </summary>
        public System.Data.DataTable getGoodsGraph(string GoodsID)
        {
            // Goes through a new BillParentBLL rather than this class's DAL, so the picture query
            // is the one the bill code uses.
            return new D9.BLL.Bill.BillParentBLL().getGoodsGraph(GoodsID);
        }

        /// <summary>
        /// 获得默认仓位
        /// </summary>
        public IHashObject GetDefaultWhsPt(int WhsID)
        {
            IHashObject result = new HashObject();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.GetDefaultWhsPt(WhsID);
            });
            return result;
        }
        /// <summary>
        /// 通过货品编号获取货品ID
        /// </summary>
        public int GetGoodsID(string GoodsNo)
        {
            // 0 is returned if the delegate does not assign an ID.
            int GoodsID = 0;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                GoodsID = DAL.GetGoodsID(GoodsNo);
            });
            return GoodsID;
        }
        /// <summary>
        /// 更新货品是否启用网购
        /// </summary>
        /// <param name="goodsID">货品ID</param>
        /// <param name="isUplaod">是否启用网购</param>
        public void UpDateGoods(int goodsID, int isUplaod)
        {
            // Returns nothing; isUplaod is passed to the DAL exactly as given.
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                DAL.UpDateGoods(goodsID, isUplaod);
            });
        }
        /// <summary>
        /// 检查这个商品是不是e店宝商品
        /// </summary>
        /// <param name="goodsID">货品ID</param>
        /// <returns>true 是e店宝商品 false 不是e店宝商品</returns>
        public bool CheckGoodsIsOS(int goodsID)
        {
            bool result = false;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                result = DAL.CheckGoodsIsOS(goodsID);
            });
            return result;
        }
        /// <summary>
        /// 获取商品资料 
        /// </summary>
        public IHashObject GetGoodsDetail(int goodsID)
        {
            IHashObject resultData = new HashObject();
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                // DAL.Db is pointed at the task the helper supplies before the call, so the DAL
                // query runs on that task. This class does the same in SaveGoodsRelationship,
                // DeleteGoodsRelationship and CheckInOutBillUsed, but not in the earlier lookups.
                DAL.Db = db;
                resultData = DAL.GetGoodsDetail(goodsID);
            });
            return resultData;
        }
        /// <summary>
        /// 商品CRM接口(服务类商品上报Kis)
        /// </summary>
        /// <param name="goodsID">商品ID</param>
        public void SaveGoodsRelationship(int goodsID)
        {
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                DAL.Db = db;
                // No result is returned, so success or failure of the save is not reported to the
                // caller here.
                DAL.SaveGoodsRelationship(goodsID);
            });
        }
        /// <summary>
        /// 编辑商品取消上报到Kis服务
        /// </summary>
        /// <param name="goodsID">商品ID</param>
        public void DeleteGoodsRelationship(int goodsID)
        {
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                DAL.Db = db;
                DAL.DeleteGoodsRelationship(goodsID);
            });
        }
        /// <summary>
        /// 检查出入库单是否有绑定当前服务商品 
        /// </summary>
        /// <param name="goodsID">商品ID</param>
        /// <returns>true 已经被使用 false 没有被当前服务単据使用</returns>
        public bool CheckInOutBillUsed(int goodsID)
        {
            // Defaults to false if the delegate does not assign a result; DAL.Db is switched to
            // the helper's task first, as in GetGoodsDetail.
            bool result = false;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                DAL.Db = db;
                result = DAL.CheckInOutBillUsed(goodsID);
            });
            return result;
        }
    }
}
