/*
 * Maps online-shop products and their SKUs to local goods or suites through merchant codes
 * (outerid). DataSource pages through the shop API for each seller category via
 * GetPtypeDetaileData, skips repeated numiid/skuid pairs, and fills each row with GetDetail, which
 * looks the merchant code up first as a suite and then in OS_GoodsRelation. UpDatePtype sends
 * edited codes to the shop through PtypeUpdate, and UpDateBaseDate then upserts OS_GoodsRelation
 * only for rows the API reports as successful. SaveBaseData upserts without calling the API.
 * Import rows staged for the current user are read by GetImportData and removed by
 * DeleteImportData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.OSMgt;
using D9.BLL.SysSet;
using D9.Common;
using D9.Model;
using D9.Model.OSMgt;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.Utils;

namespace D9.OSMgt
{
    [NeedLogin]
    public class PtypeRelationship : OSMgtParent
    {
        /// <summary>
        /// Runs the parent's initialization first, then loads the page-specific context values.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            IniForm();
        }

        /// <summary>
        /// Puts the values the page needs into Context, then starts the suite download before the
        /// page is shown.
        /// </summary>
        private void IniForm()
        {
            // The grid starts empty; rows are supplied later by DataSource.
            Context["gridData"] = null;
            Context["eshopid"] = GetEShopInfo();
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["LabelStyle"] = D9Settings.LabelStyle + "*padding-right:12px !important;";
            Context["UserID"] = SessionManager.UserID;
            Context["MerchantCodeRule"] = OSConfigData.GeteValue<int>(OSConfigKey.MerchantCodeRule, 0);
            // The property columns are hidden when MerchantCodeRule is 1 and shown for any other
            // value, including the default 0.
            Context["ShowPpt"] = !(OSConfigData.GeteValue<int>(OSConfigKey.MerchantCodeRule, 0) == 1);

            //下载套件信息
            new DownloadSuite().DownloadPtypeSuite();
        }

        /// <summary>
        /// 从接口获取指定网店的商品
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable DataSource(IHashObject obj)
        {
            // The column set has to cover both the shop fields filled here and the local fields
            // that GetDetail writes, because GetDetail indexes these columns by name.
            DataTable dt = new DataTable();
            dt.Columns.Add("status");
            dt.Columns.Add("numiid");
            dt.Columns.Add("title");
            dt.Columns.Add("price");
            dt.Columns.Add("skus");
            dt.Columns.Add("skuid");
            dt.Columns.Add("props");
            dt.Columns.Add("outerid");
            dt.Columns.Add("loadouterid");
            dt.Columns.Add("goodsid");
            dt.Columns.Add("goodsno");
            dt.Columns.Add("goodsname");
            dt.Columns.Add("Ppt1ID");
            dt.Columns.Add("Ppt1Name");
            dt.Columns.Add("Ppt2ID");
            dt.Columns.Add("Ppt2Name");
            dt.Columns.Add("UnitID");
            dt.Columns.Add("Unit");
            dt.Columns.Add("Model");
            dt.Columns.Add("GoodsAbbName");
            dt.Columns.Add("Brand");
            dt.Columns.Add("Spec");
            dt.Columns.Add("BarCode");
            dt.Columns.Add("OSFlag");
            dt.Columns.Add("SuiteCode");
            dt.Columns.Add("SuiteName");
            dt.Columns.Add("Remark");
            dt.Columns.Add("goodstype");
            // Each failed category call overwrites this value, so only the last API error message
            // survives to the exception below.
            string entireErrorMsg = "";
            // Shop type "8" takes a single Sellercid from the request. Every other type walks the
            // childNode list and queries each category in turn. The same table is passed through
            // each call, so the duplicate check spans all categories.
            if (obj.GetValue<string>("shoptype", "0") != "8")
            {
                foreach (IHashObject childNode in obj.GetValue<IList>("childNode"))
                {
                    string sellercid = childNode.GetValue<string>("sellercid");
                    dt = GetPtypeDetaileData(obj, dt, sellercid, ref entireErrorMsg);


                }
            }
            else
            {
                string sellercid = obj.GetValue<string>("Sellercid");
                dt = GetPtypeDetaileData(obj, dt, sellercid, ref entireErrorMsg);
            }
            // An empty result is reported as an exception rather than an empty table. The last API
            // error is used if there was one; otherwise the "no goods" message is used.
            if (dt.Rows.Count == 0)
            {
                throw new Exception(entireErrorMsg == "" ? "网店没有商品数据！" : entireErrorMsg);
            }
            return dt;




        }

        /// <summary>
        /// 获取商家编码的数据
        /// </summary>
        /// <returns></returns>
        private DataTable GetPtypeDetaileData(IHashObject obj, DataTable dt, string sellercid, ref string ErrorMsg)
        {
            // Mutates obj (pageno, pagesize, Sellercid) before each call, because
            // APIUtils.ConvertProperties copies obj into the request entity. The rows are appended
            // to dt, and dt is returned.
            bool isNext = true;


            int pageno = 1;
            // The page size depends on the shop type; it is stored in obj so that the loop
            // condition can compare it with total_results.
            int pagesize = GetPageSize(obj.GetValue<string>("shoptype", "0"));
            obj["pageno"] = pageno;
            obj["pagesize"] = pagesize;

            // A numeric seller category of 1 is sent as 0, and any other number is sent unchanged.
            // For example, "1" becomes 0 and "25" becomes 25. A non-numeric value is passed
            // through as a string.
            if (int.TryParse(sellercid, out int xx) == true)
                obj["Sellercid"] = Convert.ToInt32(sellercid) == 1 ? 0 : Convert.ToInt32(sellercid);
            else
                obj["Sellercid"] = sellercid;


            while (isNext)
            {

                WebGetPtype action = new WebGetPtype();
                WebGetPtypeEntity entity = new WebGetPtypeEntity();
                // The entity is rebuilt from obj on every pass so that the pageno increment at the
                // end of the loop reaches the API.
                APIUtils.ConvertProperties(obj, entity);

                IHashObject result = action.CallAPI(entity);
                // Because of the `||`, paging continues whenever total_results is non-zero,
                // whatever the page size. It stops when the API returns zero results, returns an
                // error, or has no ptyps list.
                isNext = result.GetValue<int>("total_results") >= obj.GetValue<int>("pagesize") || result.GetValue<int>("total_results") != 0 ? true : false;
                // A two-entry result is treated as the API's error shape: its msg is kept for the
                // caller and paging stops.
                if (result.Count == 2)
                {
                    ErrorMsg = result.GetValue<string>("msg");
                    break;
                }

                IList list = result.GetValue<IList>("ptyps");

                if (list == null)
                {
                    isNext = false;
                }
                else
                {
                    foreach (IHashObject listing in list)
                    {
                        IList skuList = (IList)listing["skus"];

                        // Products with SKUs produce one row per SKU. Products without SKUs
                        // produce one row for the listing itself.
                        if (skuList.Count > 0)
                        {
                            // With no outerid filter, or when the listing's own outerid matches
                            // the filter, every SKU is added. Otherwise only the SKUs whose own
                            // outerid equals the filter are added.
                            if (obj.GetValue<string>("outerid", string.Empty) == string.Empty || listing["outerid"].ToString() == obj.GetValue<string>("outerid", ""))
                            {
                                foreach (IHashObject iho in skuList)
                                {
                                    int alreadyAdded = 0;
                                    // A linear scan of the table keeps each numiid/skuid pair
                                    // unique across pages and categories. Its cost grows with the
                                    // number of rows already collected.
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        if (dr["numiid"].ToString() == listing["num_iid"].ToString() && dr["skuid"].ToString() == iho["skuid"].ToString())
                                        {
                                            alreadyAdded = 1;
                                            break;
                                        }
                                    }
                                    if (alreadyAdded != 1)
                                    {
                                        DataRow newRows = dt.NewRow();
                                        newRows["status"] = listing["status"];
                                        newRows["numiid"] = listing["num_iid"];
                                        newRows["title"] = listing["title"];
                                        newRows["skus"] = iho["propsname"];
                                        newRows["props"] = iho["props"];
                                        newRows["price"] = iho["price"];
                                        newRows["skuid"] = iho["skuid"];
                                        // A SKU with an empty outerid inherits the listing's
                                        // outerid, so GetDetail can still resolve it.
                                        newRows["outerid"] = iho["outerid"].ToString() == "" ? listing["outerid"] : iho["outerid"];
                                        newRows["goodstype"] = 1;

                                        // With flag true, GetDetail returns null for codes that
                                        // are already mapped, so those rows are left out and only
                                        // unmapped items remain.
                                        newRows = GetDetail(newRows, obj.GetValue<bool>("flag", false));
                                        if (newRows != null)
                                            dt.Rows.Add(newRows);
                                    }


                                }
                            }
                            else
                            {
                                foreach (IHashObject iho in skuList)
                                {
                                    int alreadyAdded = 0;
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        if (dr["numiid"].ToString() == listing["num_iid"].ToString() && dr["skuid"].ToString() == iho["skuid"].ToString())
                                        {
                                            alreadyAdded = 1;
                                            break;
                                        }
                                    }
                                    if (alreadyAdded != 1)
                                    {
                                        // SKUs with an empty outerid never match a non-empty
                                        // filter here, even though the listing's code would be
                                        // inherited if the row were added.
                                        if (iho["outerid"].ToString() != obj.GetValue<string>("outerid", ""))
                                            continue;

                                        DataRow newRows = dt.NewRow();
                                        newRows["status"] = listing["status"];
                                        newRows["numiid"] = listing["num_iid"];
                                        newRows["title"] = listing["title"];
                                        newRows["skus"] = iho["propsname"];
                                        newRows["props"] = iho["props"];
                                        newRows["price"] = iho["price"];
                                        newRows["skuid"] = iho["skuid"];
                                        newRows["outerid"] = iho["outerid"].ToString() == "" ? listing["outerid"] : iho["outerid"];
                                        newRows["goodstype"] = 1;

                                        newRows = GetDetail(newRows, obj.GetValue<bool>("flag", false));

                                        if (newRows != null)
                                            dt.Rows.Add(newRows);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A listing without SKUs is deduplicated on numiid alone.
                            int alreadyAdded = 0;
                            foreach (DataRow dr in dt.Rows)
                            {
                                if (dr["numiid"].ToString() == listing["num_iid"].ToString())
                                {
                                    alreadyAdded = 1;
                                    break;
                                }
                            }

                            if (alreadyAdded != 1)
                            {
                                DataRow drs = dt.NewRow();
                                drs["status"] = listing["status"];
                                drs["numiid"] = listing["num_iid"];
                                drs["title"] = listing["title"];
                                drs["skus"] = "";
                                drs["props"] = "";
                                drs["price"] = listing["price"];
                                // "0" stands for "no SKU". ConvertPtypeUpdateEntity uses the same
                                // value when skuid is empty, so UpDateBaseDate can match API
                                // results back to these rows.
                                drs["skuid"] = "0";
                                drs["outerid"] = listing["outerid"];
                                drs["goodstype"] = 1;


                                drs = GetDetail(drs, obj.GetValue<bool>("flag", false));
                                if (drs != null)
                                    dt.Rows.Add(drs);


                            }
                        }
                    }
                }
                // The page number moves forward after every processed page and is written back
                // into obj for the next request.
                pageno++;
                obj["pageno"] = pageno;
            }


            return dt;
        }

        /// <summary>
        /// 获取网店，如果网店只有一个则返回网店id，如果有多个网店则返回网店数组
        /// </summary>
        /// <returns></returns>
        public string GetEshopid()
        {
            // Calls the shop API without parameters. It throws with the API message when the
            // two-entry error shape comes back.
            ShopsGet action = new ShopsGet();
            IHashObject result = action.CallAPI(null);
            if (result.Count == 2)
                throw new Exception(result.GetValue<string>("msg"));

            IList obj = (IList)result["eshops"];
            string eshopids = "";
            foreach (IHashObject shop in obj)
            {
                // Builds "eshopid=fullname" pairs joined by commas, even when there is only one
                // shop. For example, two shops give "12=ShopA,15=ShopB". A missing id or name
                // becomes an empty string.
                eshopids += (eshopids == "" ? "" : ",") + shop.GetValue<string>("eshopid", "") + "=" + shop.GetValue<string>("fullname", "");
            }

            return eshopids;
        }


        [WebMethod, NeedSyncProxy]
        public bool CheckUsePpt(IHashObject param)
        {
            // A pptType of 1, or a missing pptType, checks Ppt1ID; any other value checks Ppt2ID.
            // Only these two fixed fragments are ever appended to the SQL.
            string Ppt = param.GetValue<int>("pptType", 1) == 1 ? "Ppt1ID <> 0" : "Ppt2ID <> 0";

            string strSql = "select COUNT(1) as flag from BD_Goods g Inner join BD_Goods_PptGroup gp on g.PptGroupID = gp.PptGroupID where GoodsID = @GoodsID and " + Ppt;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@GoodsID", param.GetValue<int>("GoodsID", 0));

                DataRow retVal = task.ExecuteFirstRowSQL(strSql);

                // Returns true when no matching row exists, meaning the goods' property group has
                // no non-zero ID for the chosen property. A missing GoodsID is sent as 0.
                return retVal["flag"].ToString() == "0";
            }
        }

        /// <summary>
        /// Walks the per-item results from the PtypeUpdate call and pairs each one with the
        /// submitted row that has the same numiid and skuid. It returns issuccess plus errorData, a
        /// list of rowIndex/errorMsg pairs.
        /// </summary>
        public IHashObject UpDateBaseDate(IHashObject obj, ApiResult result)
        {
            string strSql = @"if exists (select 1 from OS_GoodsRelation where MerchantCode = @MerchantCode)
	                    UpDate OS_GoodsRelation Set GoodsID = @GoodsID ,UnitID = @UnitID,Ppt1ID = @Ppt1ID,Ppt2ID = @Ppt2ID where MerchantCode = @MerchantCode
                        Else
	                    Insert Into OS_GoodsRelation(MerchantCode,GoodsID,UnitID,Ppt1ID,Ppt2ID) values(@MerchantCode,@GoodsID,@UnitID,@Ppt1ID,@Ppt2ID)";

            // datastr holds the rows the client submitted. obj is the copy that UpDatePtype made
            // before calling the API.
            IList list = (IList)obj["datastr"];

            IHashObject data = new HashObject();
            data["issuccess"] = true;
            IHashObjectList errorListData = new HashObjectList();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                IList ress = result.ResultData.GetValue<IList>("ptypeouteridress");
                // When the API returns no per-item list, nothing is written and the result still
                // reports success with an empty error list.
                if (ress != null)
                {
                    foreach (IHashObject iho in ress)
                    {
                        if (iho.GetValue<bool>("issuccess", false))
                        {
                            // Only goods-type rows (goodstype 1, the default) are upserted. Suite
                            // rows that succeed produce no database write.
                            if (iho.GetValue<int>("goodstype", 1) == 1)
                            {
                                foreach (IHashObject ihol in list)
                                {
                                    if (iho.GetValue<string>("numiid") != ihol.GetValue<string>("numiid") || iho.GetValue<string>("skuid") != ihol.GetValue<string>("skuid"))
                                        continue;

                                    // The upsert is keyed on MerchantCode, so a code already in
                                    // OS_GoodsRelation is updated in place rather than duplicated.
                                    // IDs missing from the row default to 0.
                                    task.AddParameter("@MerchantCode", ihol.GetValue<string>("outerid", ""));
                                    task.AddParameter("@GoodsID", ihol.GetValue<int>("goodsid", 0));
                                    task.AddParameter("@UnitID", ihol.GetValue<int>("UnitID", 0));
                                    task.AddParameter("@Ppt1ID", ihol.GetValue<int>("Ppt1ID", 0));
                                    task.AddParameter("@Ppt2ID", ihol.GetValue<int>("Ppt2ID", 0));
                                    task.ExecuteNonQuerySQL(strSql);
                                    // Only the first submitted row with a matching numiid/skuid is
                                    // handled for each API result.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A single failed item marks the whole response as failed, but
                            // successful items in the same batch are still written.
                            data["issuccess"] = false;

                            foreach (IHashObject ihol in list)
                            {
                                if (iho.GetValue<string>("numiid") != ihol.GetValue<string>("numiid") || iho.GetValue<string>("skuid") != ihol.GetValue<string>("skuid"))
                                    continue;

                                IHashObject errorObj = new HashObject();
                                // __rowIndex lets the client highlight the failing grid row; -1
                                // means the row carried no index.
                                errorObj["rowIndex"] = ihol.GetValue<int>("__rowIndex", -1);
                                errorObj["errorMsg"] = iho.GetValue<string>("errormsg", "商品对应关系更新失败");

                                errorListData.Add(errorObj);
                                break;
                            }
                        }
                    }
                }
                data["errorData"] = errorListData;
                return data;
            }
        }


        /// <summary>
        /// Upserts the mapping for every goods-type row without calling the shop API. Any exception
        /// is caught and reported only as false.
        /// </summary>
        [WebMethod]
        public bool SaveBaseData(HashObject obj)
        {
            string strSql = @"if exists (select 1 from OS_GoodsRelation where MerchantCode = @MerchantCode)
	                    UpDate OS_GoodsRelation Set GoodsID = @GoodsID ,UnitID = @UnitID,Ppt1ID = @Ppt1ID,Ppt2ID = @Ppt2ID where MerchantCode = @MerchantCode
                        Else
	                    Insert Into OS_GoodsRelation(MerchantCode,GoodsID,UnitID,Ppt1ID,Ppt2ID) values(@MerchantCode,@GoodsID,@UnitID,@Ppt1ID,@Ppt2ID)";

            IList list = (IList)obj["datastr"];

            IHashObject data = new HashObject();
            data["issuccess"] = true;

            try
            {
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    foreach (IHashObject iho in list)
                    {
                        // Rows whose goodstype is not 1, such as suites (2), are skipped.
                        if (iho.GetValue<int>("goodstype", 1) == 1)
                        {

                            task.AddParameter("@MerchantCode", iho.GetValue<string>("outerid", ""));
                            task.AddParameter("@GoodsID", iho.GetValue<int>("goodsid", 0));
                            task.AddParameter("@UnitID", iho.GetValue<int>("UnitID", 0));
                            task.AddParameter("@Ppt1ID", iho.GetValue<int>("Ppt1ID", 0));
                            task.AddParameter("@Ppt2ID", iho.GetValue<int>("Ppt2ID", 0));
                            task.ExecuteNonQuerySQL(strSql);
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject UpDatePtype(HashObject obj)
        {
            IHashObject retval = new HashObject();
            // The request is copied before the API call so that UpDateBaseDate still receives the
            // original datastr rows.
            obj.CopyTo(retval);

            object[] dataList = (object[])obj["datastr"];

            PtypeUpdate action = new PtypeUpdate();
            ApiResult result = action.CallApi(ConvertPtypeUpdateEntity(dataList));

            // The method throws only when the call fails and also carries an error message. A
            // failure without a message continues to UpDateBaseDate, which then works from
            // whatever per-item results came back.
            if (result.P_Code != ProcessCode.Success && !string.IsNullOrEmpty(result.ErrorMsg))
            {
                throw new Exception(result.ErrorMsg);
            }
            else
            {
                return UpDateBaseDate(retval, result);
            }
        }

        /// <summary>
        /// 包装更新商品数据对象
        /// </summary>
        /// <param name="typeList"></param>
        /// <returns></returns>
        private List<PtypeUpdateEntity> ConvertPtypeUpdateEntity(object[] typeList)
        {
            // Builds one update entity per submitted row. Missing numiid, eshopid or outerid
            // values become empty strings, and an empty skuid becomes "0".
            List<PtypeUpdateEntity> entityList = new List<PtypeUpdateEntity>();

            foreach (HashObject obj in typeList)
            {
                PtypeUpdateEntity entity = new PtypeUpdateEntity();
                entity.numiid = obj["numiid"] == null ? "" : obj["numiid"].ToString();
                entity.eshopid = obj["eshopid"] == null ? "" : obj["eshopid"].ToString();
                entity.outerid = obj["outerid"] == null ? "" : obj["outerid"].ToString();
                entity.props = obj.GetValue<string>("props", "");
                entity.skuid = obj.GetValue<string>("skuid", "") == "" ? "0" : obj.GetValue<string>("skuid");

                entityList.Add(entity);
            }
            return entityList;
        }


        /// <summary>
        /// 启用商家编码
        /// </summary>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactPtype(IHashObject pageParam)
        {
            return new BillParentBLL().ExactPtype(pageParam);
        }

        /// <summary>
        /// 获取导入的数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetImportData()
        {
            // Combines two result sets for the current user's staged import rows. Rows with a
            // suite code become goodstype 2, and rows with a non-zero GoodsID become goodstype 1.
            // The placeholder columns keep both halves aligned for the union.
            string strSql = @"select OSGoodsName,OSGoodsPpt,0 as GoodsID,0 as Ppt1ID, 0 as Ppt2ID,0 as UnitID
		                         ,'' as GoodsName,'' as GoodsNo,'' as Ppt1Name,'' as Ppt2Name,'' as Unit,MerchantCode
                                ,a.SuiteCode,B.SuiteName,B.Remark,2 as goodstype
                            from OS_GoodsRelation_Import a Inner Join OS_GoodsSuite B on a.suitecode = B.suitecode	                          
                            where a.ElyID = @UserID and a.suitecode <> ''
                        union all
                        select OSGoodsName,OSGoodsPpt,a.GoodsID,a.Ppt1ID,a.Ppt2ID,a.UnitID
		                      ,b.GoodsName,b.GoodsNo,isnull(Ppt1.Value,'') as Ppt1Name,isnull(Ppt2.Value,'') as Ppt2Name
                                ,Gp.Unit,MerchantCode,'' as SuiteCode,'' as SuiteName,'' as Remark,1 as goodstype
                        from OS_GoodsRelation_Import a Inner Join BD_Goods B on a.GoodsID = B.GoodsID
	                        Inner Join BD_Goods_Price Gp On a.GoodsID = Gp.GoodsID and a.UnitID = Gp.UnitID
	                        Left Join BD_Goods_Ppt1 Ppt1 on a.Ppt1ID = Ppt1.Ppt1ID 
	                        Left Join BD_Goods_Ppt2 Ppt2 On a.ppt2ID = Ppt2.Ppt2ID
                        where a.ElyID = @UserID and a.GoodsID <> 0";

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@UserID", SessionManager.UserID);

                return task.ExecuteSQL(strSql);
            }
        }

        /// <summary>
        /// 删除导入数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public void DeleteImportData()
        {
            // Removes only the current user's staged rows, so other users' imports are not
            // touched.
            string strSql = @"delete OS_GoodsRelation_Import where ElyID = @UserID";

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@UserID", SessionManager.UserID);

                task.ExecuteNonQuerySQL(strSql);
            }
        }

        /// <summary>
        /// Fills a grid row from local data keyed by its outerid. A suite match sets goodstype 2;
        /// otherwise an OS_GoodsRelation match copies the goods, property, unit and barcode fields
        /// and sets goodstype 1. OSFlag ends up 1 only when a match was found. With flag true, any
        /// match returns null so the caller drops the row.
        /// </summary>
        public DataRow GetDetail(DataRow rows, bool flag)
        {
            // When no relation exists, the else branch returns an empty result set, so the caller
            // sees no row.
            string strSql = @"if exists(select 1 from OS_GoodsRelation where MerchantCode = @MerchantCode)
                            begin
            select a.GoodsID as goodsid,goodsno,goodsname,a.Ppt1ID,isnull(gp1.Value,'') as Ppt1Name,a.Ppt2ID,isnull(gp2.Value,'') as Ppt2Name,a.UnitID,Unit,g.Model,g.GoodsAbbName,g.Brand,g.Spec,u.BarCode 
            from OS_GoodsRelation a inner Join BD_Goods g on a.GoodsID = g.GoodsID 
		                            left join BD_Goods_Ppt1 gp1 on a.Ppt1ID=gp1.Ppt1ID
		                            left join BD_Goods_Ppt2 gp2 on a.Ppt2ID=gp2.Ppt2ID
		                            Inner Join BD_Goods_Price u on a.GoodsID = u.GoodsID and a.UnitID = u.UnitID 
            where MerchantCode = @MerchantCode
	                            end
                            else
                            select 1 where 1=0";
            string suiteSql = @"Select SuiteCode,SuiteName,Remark from OS_GoodsSuite where SuiteCode = @MerchantCode";

            // OSFlag is reset first so that rows with no code or no match leave with 0.
            rows["OSFlag"] = 0;

            string outerid = rows["outerid"].ToString();
            // A row without a merchant code cannot be looked up and is returned unchanged.
            if (outerid == "")
                return rows;

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@MerchantCode", outerid);
                // Suites are checked before goods, so a code found in OS_GoodsRelation is never
                // reached for goods when OS_GoodsSuite also has that code.
                DataRow suiteRow = task.ExecuteFirstRowSQL(suiteSql);
                if (suiteRow == null)
                {
                    // The merchant code parameter is added again before the second query runs on
                    // the same task.
                    task.AddParameter("@MerchantCode", outerid);
                    DataRow row = task.ExecuteFirstRowSQL(strSql);
                    if (row == null)
                    {
                        return rows;
                    }
                    else
                    {
                        if (flag)
                            return null;

                        rows["loadouterid"] = outerid;
                        rows["goodsid"] = row["goodsid"];
                        rows["goodsno"] = row["goodsno"];
                        // The null checks on these columns compare against C# null.
                        rows["goodsname"] = row["goodsname"] == null ? "" : row["goodsname"];
                        rows["Ppt1ID"] = row["Ppt1ID"];
                        rows["Ppt1Name"] = row["Ppt1Name"] == null ? "" : row["Ppt1Name"];
                        rows["Ppt2ID"] = row["Ppt2ID"];
                        rows["Ppt2Name"] = row["Ppt2Name"] == null ? "" : row["Ppt2Name"];
                        rows["UnitID"] = row["UnitID"];
                        rows["Unit"] = row["Unit"] == null ? "" : row["Unit"];
                        rows["Model"] = row["Model"] == null ? "" : row["Model"];
                        rows["GoodsAbbName"] = row["GoodsAbbName"] == null ? "" : row["GoodsAbbName"];
                        rows["Brand"] = row["Brand"] == null ? "" : row["Brand"];
                        rows["Spec"] = row["Spec"] == null ? "" : row["Spec"];
                        rows["BarCode"] = row["BarCode"] == null ? "" : row["BarCode"];
                        rows["OSFlag"] = 1;

                        rows["goodstype"] = 1;
                        return rows;
                    }

                }
                else
                {
                    if (flag)
                        return null;

                    rows["loadouterid"] = outerid;
                    rows["SuiteCode"] = suiteRow["SuiteCode"] == null ? "" : suiteRow["SuiteCode"];
                    rows["SuiteName"] = suiteRow["SuiteName"] == null ? "" : suiteRow["SuiteName"];
                    rows["Remark"] = suiteRow["Remark"] == null ? "" : suiteRow["Remark"];
                    rows["goodstype"] = 2;
                    rows["OSFlag"] = 1;
                    return rows;
                }
            }
        }

        /// <summary>
        /// Passes the page parameters straight to BillParentBLL.ExactSuite and returns its result
        /// unchanged.
        /// </summary>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactSuite(IHashObject pageParam)
        {
            return new BillParentBLL().ExactSuite(pageParam);
        }
    }


}
