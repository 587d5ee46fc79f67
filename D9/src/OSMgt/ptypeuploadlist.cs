/*
 * Backs the page that uploads goods to an online store through the SDK. Initialize fills the page
 * context with the goods category tree, a merchant code rule flag and two paged grids. Both grids
 * read the same stored procedure: one lists goods not yet uploaded, the other goods already
 * uploaded. DoUpLoad converts the posted rows with ConvertPtypeEntity and sends them in one API
 * call. It then passes the rows the API accepted to UpDateGoods, which updates BD_Goods and saves
 * or deletes each goods binding. GetAttribute returns property rows whose column names match the
 * sku fields ConvertPtypeEntity reads, and ChangeMulPrice returns one chosen price per goods item;
 * DoUploadClass sends the goods categories in pages of 20 through recursive UpLoadClass calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using D9.BLL;
using D9.Model.BaseInfo;
using System.Collections;
using Galbenia.Task;
using StructureMap;


namespace D9.OSMgt
{
    [NeedLogin]
	public class PtypeUpLoadList : OSMgtParent
	{
        public override void Initialize()
        {
            // Base initialisation runs before IniForm adds this page's context entries.
            base.Initialize();
            IniForm();
        }

        private void IniForm()
        {
            #region 商品类别数据
            // The factory result is cast to the action interface so that QueryData can be called
            // on it.
            Interface.BLL.IAction<TreeNodeManageModel> treeNodeManage = (Interface.BLL.IAction<TreeNodeManageModel>)BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage);
            // Passes "P" to QueryData and keeps only the CustomData part of the result, under
            // dataTableTree.
            Context["dataTableTree"] = ((Interface.Model.IResultData<object, object>)treeNodeManage.QueryData<object>("P")).CustomData;
            #endregion
            // The two grids call one stored procedure and differ only in the fixed and
            // request-read parameters set inside each builder.
            Context["gridData"] = DataSource(D9.BLL.SessionManager.ConnectionString);
            Context["gridUpDataSource"] = GridUpDataSource(D9.BLL.SessionManager.ConnectionString);
            // True when the MerchantCodeRule setting is non-zero, with 0 passed to GeteValue as
            // the fallback.
            Context["MerchantCodeRule"] = D9.BLL.OSMgt.OSConfigData.GeteValue(D9.Model.OSMgt.OSConfigKey.MerchantCodeRule, 0) != 0;
            Context["ShowOSGoodsFlag"] = 1;
        }

        #region 查询商品列表
        /// <summary>
        /// Only the second of the three delegates does work: it maps request values to procedure
        /// parameters and wraps the resulting table; the first returns true and the third null
        /// unconditionally.
        /// </summary>
        public IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                return true;
            }, (re, task) =>
            {
                Interface.Model.IResultData rd = ObjectFactory.GetInstance<Interface.Model.IResultData>();
                // The fallbacks passed here are category 1, page 1 and 15 rows per page; further
                // down, Stt falls back to 0, PriceType to 1 and IsOS to 1.
                task.AddParameter("@ParId", re.GetValue<int>("ParID", 1));
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                // Fixed at 0 here and at 1 in GridUpDataSource; only this grid also reads Stt,
                // PriceType and IsOS from the request.
                task.AddParameter("@IsUpload", 0);
                task.AddParameter("@Stt", re.GetValue<int>("Stt", 0));
                task.AddParameter("@priceType", re.GetValue<int>("PriceType", 1));
                task.AddParameter("@IsOS", re.GetValue<int>("IsOS", 1));
                DataTable data = task.ExecuteProcedure("UP_BD_QueryGoodsUpLoadList");
                // The table is handed back inside an IResultData taken from the container.
                rd.Data = data;
                return rd;
            }, (re, task) =>
            {
                return null;
            });
        }
        #endregion

        #region 查询商品已上传列表
        public IPagerDataSource GridUpDataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                return true;
            }, (re, task) =>
            {
                Interface.Model.IResultData rd = ObjectFactory.GetInstance<Interface.Model.IResultData>();
                task.AddParameter("@ParId", re.GetValue<int>("ParID", 1));
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                // Fixed at 1 for the uploaded list; IsOS is forced to 0 rather than read from the
                // request, and no Stt or priceType parameter is passed.
                task.AddParameter("@IsUpload", 1);
                task.AddParameter("@IsOS", 0);
                DataTable data = task.ExecuteProcedure("UP_BD_QueryGoodsUpLoadList");
                rd.Data = data;
                return rd;
            }, (re, task) =>
            {
                return null;
            });
        }
        #endregion

        #region （新接口）
        /// <summary>
        /// Uploads the posted goods rows in one API call and marks the ones that succeeded. flag is
        /// written to IsUpload, so 1 also saves the goods binding and any other value deletes it;
        /// priceType 0 leaves UPriceType unchanged.
        /// </summary>
        [WebMethod]
        public IHashObject DoUpLoad(HashObject obj, int flag, int priceType)
        {
            IHashObject data = new HashObject();//返回值
            obj.CopyTo(data);
            MyGJP.SDK.InterfaceHandle.PtypeUpNew target = new MyGJP.SDK.InterfaceHandle.PtypeUpNew();//Api接口
            List<MyGJP.SDK.InterfaceEntity.PtypeEntity> upData = ConvertPtypeEntity(obj);//商品数据
            IHashObject backData = new HashObject();//接口返回结果
            // The whole list goes in a single CallApi; per-item outcomes come back in ResultData
            // under PtypeResponseList.
            MyGJP.SDK.ApiResult apiResult = target.CallApi(upData);
            // showMsg starts empty and gathers one line per failed item; code carries Dzt_Code
            // unless a partial failure below sets it to -1.
            backData["showMsg"] = "";
            backData["code"] = apiResult.Dzt_Code;
            // Full success needs both a success process code and an empty PtypeResponseList; every
            // converted row is then marked without reading the response.
            if (apiResult.P_Code == MyGJP.SDK.ProcessCode.Success && apiResult.ResultData.GetValue<System.Collections.ArrayList>("PtypeResponseList", null).Count == 0)
            {
                // The posted upDateOSGoodsFlag decides whether UpDateGoods also sets IsOS to 1.
                bool upDateOSGoodsFlag = obj.GetValue<bool>("upDateOSGoodsFlag", false);
                UpDateGoods(upData, flag, priceType, upDateOSGoodsFlag);
            }
            else
            {
                // With no ResultData the call failed as a whole, so only the API's error message
                // is returned and no goods are marked.
                if (apiResult.ResultData == null)
                {
                    backData["showMsg"] = apiResult.ErrorMsg;
                }
                else
                {
                    // -1 tells the page that some items failed, even though the others are still
                    // marked below.
                    backData["code"] = -1;
                    System.Collections.ArrayList backArr = apiResult.ResultData.GetValue<System.Collections.ArrayList>("PtypeResponseList", null);
                    List<MyGJP.SDK.InterfaceEntity.PtypeEntity> upArr = new List<MyGJP.SDK.InterfaceEntity.PtypeEntity>();
                    // Items with a non-zero code become message lines; items with code 0 are
                    // collected by outerid for marking.
                    foreach (IHashObject item in backArr)
                    {
                        if (item.GetValue<int>("code", 0) != 0)
                        {
                            string emgInfo = item.GetValue<string>("msg", "");
                            // Example: fullname "Tea" with msg "bad price" appends a newline and
                            // "Tea：bad price！". The exclamation mark is added only when msg
                            // contains neither a full-width nor an ASCII one anywhere.
                            backData["showMsg"] = backData["showMsg"] + "\n" + item.GetValue<string>("fullname") + "：" + emgInfo + (emgInfo.Contains("！") || emgInfo.Contains("!") ? "" : "！");
                            continue;
                        }
                        // Only OuterId is filled, since UpDateGoods reads nothing else from the
                        // entities.
                        MyGJP.SDK.InterfaceEntity.PtypeEntity successData = new MyGJP.SDK.InterfaceEntity.PtypeEntity();
                        successData.OuterId = item.GetValue<string>("outerid");
                        upArr.Add(successData);
                    }
                    // If every item failed, nothing is written to the database.
                    if (upArr.Count > 0)
                    {
                        bool upDateOSGoodsFlag = obj.GetValue<bool>("upDateOSGoodsFlag", false);
                        UpDateGoods(upArr, flag, priceType, upDateOSGoodsFlag);
                    }
                }
            }
            return backData;
        }

        /// <summary>
        /// Maps each row of datastr to an SDK goods entity. unit and BarCode are the only row
        /// fields that allow null, becoming empty strings; the other fields are read with ToString
        /// directly.
        /// </summary>
        private List<MyGJP.SDK.InterfaceEntity.PtypeEntity> ConvertPtypeEntity(HashObject obj)
        {
            object[] datastr = (object[])obj["datastr"];//数据
            bool isDelete = obj.GetValue<bool>("isDelete", false);//是否删除
            // Read once per call; the rule decides how many units and whether SKUs are sent, and
            // is also passed on as a string in xcodetype.
            int xcodetype = D9.BLL.OSMgt.OSConfigData.GeteValue(D9.Model.OSMgt.OSConfigKey.MerchantCodeRule, 0);//是否启用
            List<MyGJP.SDK.InterfaceEntity.PtypeEntity> PtypeList = new List<MyGJP.SDK.InterfaceEntity.PtypeEntity>();
            foreach (IHashObject item in datastr)
            {
                MyGJP.SDK.InterfaceEntity.PtypeEntity entity = new MyGJP.SDK.InterfaceEntity.PtypeEntity();
                entity.FullName = item["fullname"].ToString();
                entity.Name = item["name"].ToString();
                // isstop is converted directly and isdelete through its string form; both end up
                // as integers.
                entity.isStop = Convert.ToInt32(item["isstop"]);
                entity.isDelete = Convert.ToInt32(item["isdelete"].ToString());
                entity.OuterId = item["outerid"].ToString();
                entity.UserCode = item["goodsno"].ToString();
                entity.Price = item["price"].ToString();
                entity.Area = item["area"].ToString();
                entity.Type = item["type"].ToString();
                entity.Standard = item["standard"].ToString();
                // Weight and BarCode are read with capitalised keys, unlike the other row keys.
                entity.weight = item["Weight"].ToString();
                entity.parouterid = item["parouterid"].ToString();
                entity.Unit = item["unit"] == null ? "" : item["unit"].ToString();//包装商品为空
                entity.barcode = item["BarCode"] == null ? "" : item["BarCode"].ToString();
                entity.xcodetype = xcodetype.ToString();               

                //价格
                List<MyGJP.SDK.InterfaceEntity.PtypeUnits> pu = new List<MyGJP.SDK.InterfaceEntity.PtypeUnits>();
                // Each row must carry a units array; every entry becomes one unit with its rate,
                // barcode and price.
                foreach (IHashObject pt in (object[])item["units"])
                {
                    MyGJP.SDK.InterfaceEntity.PtypeUnits p = new MyGJP.SDK.InterfaceEntity.PtypeUnits();
                    p.unit = pt["unit"].ToString();
                    p.unitrate = pt["unitrate"].ToString();
                    p.barcode = pt["barcode"].ToString();
                    p.price = pt["price"].ToString();
                    pu.Add(p);
                    // Under rule 1 only the first unit is kept; for example, three posted units
                    // give one unit sent.
                    if (xcodetype == 1) //启用，三种类型
                    {
                        break;
                    }
                }
                entity.Units = pu;

                //规格或特征
                List<MyGJP.SDK.InterfaceEntity.PtypeProps> pp = new List<MyGJP.SDK.InterfaceEntity.PtypeProps>();
                // SKU rows are read only under rule 2; otherwise Skus stays an empty list and the
                // sku key is not read.
                if (xcodetype == 2) //启用多维编码
                {
                    foreach (IHashObject pt in (object[])item["sku"])
                    {
                        MyGJP.SDK.InterfaceEntity.PtypeProps p = new MyGJP.SDK.InterfaceEntity.PtypeProps();
                        p.IsDelete = Convert.ToInt32(pt["isdelete"].ToString());
                        p.OuterId = pt["skuouterid"].ToString();
                        p.SkuName = pt["propname"].ToString();
                        p.BarCode = pt["BarCode"].ToString();
                        p.proptype = pt["propType"].ToString();
                        pp.Add(p);
                    }
                }
                entity.Skus = pp;

                PtypeList.Add(entity);
            }

            return PtypeList;
        }

        #region 修改商品上传状态
        /// <summary>
        /// Writes IsUpload back to BD_Goods for each entity, using OuterId as GoodsID, then keeps
        /// the goods binding in step: isUplaod 1 saves it and any other value deletes it. Every
        /// item runs its own statement on one shared Task.
        /// </summary>
        public void UpDateGoods(List<MyGJP.SDK.InterfaceEntity.PtypeEntity> ptypeList, int isUplaod, int priceType, bool upDateOSGoodsFlag)
        {
            // The statement is built once. priceType 0 drops the UPriceType assignment and a false
            // flag drops IsOS = 1. Example: priceType 2 with the flag set gives set IsUpload =
            // @IsUplaod ,UPriceType = @UPriceType ,IsOS = 1.
            string sql = string.Format("UpDate BD_Goods set IsUpload = @IsUplaod {0} {1} where GoodsID = @GoodsID"
                , priceType == 0 ? "" : ",UPriceType = @UPriceType "
                , upDateOSGoodsFlag ? ",IsOS = 1 " : ""
                );
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                foreach (MyGJP.SDK.InterfaceEntity.PtypeEntity item in ptypeList)
                {
                    task.AddParameter("@GoodsID", item.OuterId);
                    task.AddParameter("@IsUplaod", isUplaod);
                    // The parameter is added only when the statement above contains it.
                    if (priceType != 0)
                    {
                        task.AddParameter("@UPriceType", priceType);
                    }
                    task.ExecuteNonQuerySQL(sql);
                    //商品绑定关系
                    if (isUplaod == 1)
                    {
                         // OuterId must be numeric text, because Convert.ToInt32 throws
                         // FormatException otherwise. Each binding call follows its own update, so
                         // an exception here leaves later items unchanged.
                         SaveGoodsRelationship(Convert.ToInt32(item.OuterId));
                    }
                    else {
                        DeleteGoodsRelationship(Convert.ToInt32(item.OuterId));
                    }
                }
            }
        }
        #endregion

        #region  保存商品绑定关系
        /// <summary>
        /// A new ProductInfo business object is created for every goods item.
        /// </summary>
        private void SaveGoodsRelationship(int goodsID)
        {
            D9.BLL.BaseInfo.ProductInfo productInfoBLL = new D9.BLL.BaseInfo.ProductInfo();
            productInfoBLL.SaveGoodsRelationship(goodsID);
        }
        #endregion
        #region  删除商品绑定关系
        /// <summary>
        /// Same pattern as SaveGoodsRelationship, calling the delete counterpart.
        /// </summary>
        private void DeleteGoodsRelationship(int goodsID)
        {
            D9.BLL.BaseInfo.ProductInfo productInfoBLL = new D9.BLL.BaseInfo.ProductInfo();
            productInfoBLL.DeleteGoodsRelationship(goodsID);
        }
        #endregion

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="outerid">商品ID</param>
        /// <param name="isdelete">是否删除（0删除，1上传数据）</param>
        /// <param name="PptGroupID">SKU组ID</param>
        /// <returns></returns>
        [WebMethod,NeedSyncProxy]
        public IList GetAttribute(IHashObject obj, int PptGroupID = -1)
        {
            string sql = "";
            // -1 means no group was given, so the group is found through the goods row for
            // outerid; any other value queries that group directly and does not read outerid.
            if (PptGroupID == -1)
            {
                // Returns dimension-1 values as propType 1, then dimension-2 values as propType 2.
                // distinct removes repeats within each dimension, and union all keeps both lists.
                // The caller's isdelete is echoed on every row.
                sql = @"select distinct ppt1.Ppt1ID as skuouterid,PptNO as BarCode,Value as propname,1 as propType,@isdelete as isdelete 
	                    from BD_Goods g 
	                    inner join BD_Goods_PptGroup b on g.PptGroupID = b.PptGroupID 
	                    inner join BD_Goods_Ppt1 ppt1 on b.Ppt1ID = ppt1.Ppt1ID
	                    where g.GoodsID = @GoodsID
                    union all
                    select distinct ppt2.Ppt2ID as skuouterid,PptNO as BarCode,Value as propname,2 as propType,@isdelete as isdelete 
	                    from BD_Goods g 
	                    inner join BD_Goods_PptGroup b on g.PptGroupID = b.PptGroupID 
	                    inner join BD_Goods_Ppt2 ppt2 on b.Ppt2ID = ppt2.Ppt2ID
	                    where g.GoodsID = @GoodsID";
            }
            else 
            {
                sql = @" select distinct ppt1.Ppt1ID as skuouterid,PptNO as BarCode,Value as propname,1 as propType,@isdelete as isdelete 
                        from BD_Goods_PptGroup b 
	                    inner join BD_Goods_Ppt1 ppt1 on b.Ppt1ID = ppt1.Ppt1ID
                        where b.PptGroupID = @PptGroupID
                        union all
                        select distinct ppt2.Ppt2ID as skuouterid,PptNO as BarCode,Value as propname,2 as propType,@isdelete as isdelete 
                        from BD_Goods_PptGroup b 
	                    inner join BD_Goods_Ppt2 ppt2 on b.Ppt2ID = ppt2.Ppt2ID
	                    where b.PptGroupID = @PptGroupID
            ";
            }

            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                if (PptGroupID == -1)
                {
                    // outerid falls back to 0 when absent.
                    task.AddParameter("@GoodsID", obj.GetValue<int>("outerid", 0));
                }
                else
                {
                    task.AddParameter("@PptGroupID", PptGroupID);
                }
                // isdelete is not used as a filter; it is only copied into each returned row.
                task.AddParameter("@isdelete", obj.GetValue<int>("isdelete", 0));
                // Select runs inside the using block, so the result is produced before the Task is
                // disposed.
                return task.Select(sql);
            }
        }

        //计算多价格
        [WebMethod]
        public IList ChangeMulPrice(string ptypeID, int priceType)
        {
            string priceStr = "";
            // Only 1 to 5 pick their own column; any other value falls back to price1, so the text
            // spliced into the SQL always comes from this fixed set.
            switch (priceType)
            {
                case 1:
                    priceStr = "Gp.price1";
                    break;
                case 2:
                    priceStr = "Gp.price2";
                    break;
                case 3:
                    priceStr = "Gp.price3";
                    break;
                case 4:
                    priceStr = "Gp.price4";
                    break;
                case 5:
                    priceStr = "Gp.price5";
                    break;
                default:
                    priceStr = "Gp.price1";
                    break;
            }

            // ptypeID is a comma-separated list of goods IDs, split by UF_OT_Split_Int into a
            // table variable; for example, "3,7" returns goodsid and the chosen price for goods 3
            // and 7. Because the where clause filters on gp.UnitID = 1, goods without such a price
            // row are left out despite the left join.
            string sql = @"DECLARE @PType As Table(TypeID INT)  insert into @PType Select typeid from dbo.UF_OT_Split_Int(@PTypeID,',') 
                    select G.GoodsID as goodsid," + priceStr + @" as price from BD_Goods g 
                        inner join @PType p on g.GoodsID = p.TypeID 
                        Left join BD_Goods_Price GP on G.GoodsID = GP.GoodsID 
                        where gp.UnitID = 1";
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                task.AddParameter("@PTypeID", ptypeID);
                task.AddParameter("@PriceStr", priceStr);
                return task.Select(sql);
            }
        }

        #endregion

        #region 上传商品分类
        /// <summary>
        /// Sends all qualifying goods categories to the category API. Returns code -1000 with a
        /// message when none qualify; otherwise it returns the first page's response, and a failure
        /// on any page surfaces as an exception.
        /// </summary>
        [WebMethod]
        public IHashObject DoUploadClass()
        {
            // Takes categories with Stt 1 and Lvl from 1 to 4, ordered by Lvl; the name carries
            // the code in brackets, for example Drinks[01].
            string sql = @" select GoodsTypeID,TypeName + '['+TypeCode + ']' as TypeName,ParID from BD_Goods_Type where Lvl <> 0 and Lvl < 5 and Stt = 1 order by Lvl ";
            DataTable PClassData = new DataTable();
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                // The query finishes and the Task is disposed before any API call is made.
                PClassData = task.ExecuteSQL(sql);
            }

            List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> PtypeClass = ConvertPtypeClassEntity(PClassData);
            IHashObject backData = new HashObject();
            if (PtypeClass.Count > 0)
            {
                backData = UpLoadClass(1, PtypeClass);
            }
            else
            {
                backData["code"] = -1000;
                backData["Msg"] = "没有分类信息需要上传！";
            }
            return backData;
        }

        /// <summary>
        /// 上传商品分类
        /// </summary>
        /// <param name="pageNo"></param>
        private IHashObject UpLoadClass(int pageNo, List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> pClass)
        {
            // Sends page pageNo of pClass, 20 items at a time, and calls itself for the next page
            // after each success. Example: 45 categories give pages of 20, 20 and 5; page 4 is
            // empty and returns code 0, ending the recursion. Results of the recursive calls are
            // not used, so callers receive the response for the page they asked for.
            MyGJP.SDK.InterfaceHandle.PtypeClassUp target = new MyGJP.SDK.InterfaceHandle.PtypeClassUp();
            int pageSize = 20;//默认每页显示20条
            // Page 3, for example, starts at index 40.
            int sid = (pageNo - 1) * pageSize;//从第多少行开始取值
            int dt = 0;
            List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> apiClass = new List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity>();
            for (int i = sid; i < pClass.Count; i++)
            {
                apiClass.Add(pClass[i]);
                dt++;
                // dt counts the items copied, stopping at one full page.
                if (dt == pageSize) break;
            }
            IHashObject backData = new HashObject();
            // An empty page means everything has been sent, so success is reported without calling
            // the API.
            if (apiClass.Count == 0)
            {
                backData["code"] = 0;
                return backData;
            }
            else
            {
                backData = target.CallAPI(apiClass);
            }
            // A missing code reads as -1 and counts as failure.
            if (backData.GetValue<int>("code", -1) == 0)
            {
                UpLoadClass(++pageNo, pClass);
            }
            else
            {
                // The exception passes through every enclosing recursive call; pages sent earlier
                // remain sent.
                throw new Exception(backData.GetValue("msg", "数据处理失败，请重试！"));
            }
            return backData;
        }

        /// <summary>
        /// 转换为公共接口用的实体
        /// </summary>
        /// <param name="data">商品分类数据</param>
        /// <returns></returns>
        private List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> ConvertPtypeClassEntity(DataTable data)
        {
            // Creates one entity per row, using GoodsTypeID and ParID as outer IDs, with isDelete
            // always 0.
            List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> PtypeClass = new List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity>();
            foreach (DataRow item in data.Rows)
            {
                MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity entity = new MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity();
                entity.FullName = item["TypeName"].ToString();
                entity.outerID = item["GoodsTypeID"].ToString();
                entity.parOuterID = item["ParID"].ToString();
                entity.isDelete = 0;
                PtypeClass.Add(entity);
            }
            return PtypeClass;
        }

        /// <summary>
        /// 上传商品分类接口（已抛弃）
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IHashObject UploadPClass(IHashObject obj)
        {
            // Sends one category built from obj and adds IsSuccess, which is true only when the
            // response code is 0; a missing code counts as -1.
            List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> PtypeClass = ConvertPClassEntity(obj);
            IHashObject back = new HashObject();
            back = (IHashObject)new MyGJP.SDK.InterfaceHandle.PtypeClassUp().CallAPI(PtypeClass);
            if (back.GetValue<int>("code", -1) == 0)
            {
                back["IsSuccess"] = true;
            }
            else
            {
                back["IsSuccess"] = false;
            }
            return back;
        }
        /// <summary>
        /// 转换为公共接口用的实体
        /// </summary>
        /// <param name="obj">商品分类数据</param>
        /// <returns></returns>
        public List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> ConvertPClassEntity(IHashObject obj)
        {
            // Builds a one-item list; delete falls back to 0, while the string fields are read
            // without fallbacks.
            List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity> PtypeClass = new List<MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity>();
            MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity entity = new MyGJP.SDK.InterfaceEntity.PtypeClassUpEntity();
            entity.FullName = obj.GetValue<string>("TypeName");
            entity.outerID = obj.GetValue<string>("GoodsTypeID");
            entity.parOuterID = obj.GetValue<string>("ParID");
            entity.isDelete = obj.GetValue<int>("delete", 0);
            PtypeClass.Add(entity);
            return PtypeClass;
        }
        #endregion
	}
}
