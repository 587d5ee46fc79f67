/*
 * Backs a product edit page: Initialize fills Context with form flags drawn from configuration,
 * operator permissions and, for Copy or Modify, the stored product, and the web methods then
 * handle picture uploads and the final save. Uploaded pictures are not written to disk; their
 * bytes are kept in a ProductModel stored in the user's session under one fixed key. Save copies
 * the posted fields onto that same session model, so pictures sent through SaveData beforehand are
 * saved with the product. Save then adds or updates the product through ProductInfo and, when
 * online-store syncing applies, pushes it through UpLoadGoods and ConvertPtypeEntity. After a
 * successful save it logs the operation and resets the session model.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.BaseInfo;
using D9.BLL.Login;
using D9.BLL.OSMgt;
using D9.BLL.SysSet;
using D9.Common;
using D9.DAL.BaseInfo.ProduceInfo;
using D9.Interface.Model;
using D9.Model;
using D9.Model.BaseInfo;
using D9.Model.OSMgt;
using D9.OSMgt;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using PtypeEntity = MyGJP.SDK.InterfaceEntity.PtypeEntity;
using PtypeProps = MyGJP.SDK.InterfaceEntity.PtypeProps;
using MyGJP.SDK.InterfaceHandle;
using System;
using Galbenia.Web.Validation.Validators;
using System.Collections;
using Galbenia.Web;
using System.IO;

namespace D9.Base
{
    [NeedLogin]
    public class PtypeEdit : Page
    {
        /// <summary>
        /// Used only by the ExactPTtype and ExactKtype pass-through web methods.
        /// </summary>
        private BillParentBLL billBll = new BillParentBLL();
        /// <summary>
        /// All requests in one session share this key, so two edit pages open in the same session
        /// read and overwrite the same model and pictures.
        /// </summary>
        private const string ModelSessionKey = "PtypeEdit.ProductModel";
        /// <summary>
        /// Static, but its state lives in the current request's session rather than in the class,
        /// so each user session has its own model; it needs an HttpContext with session state
        /// enabled.
        /// </summary>
        static ProductModel model
        {
            get
            {
                HttpSessionState session = HttpContext.Current.Session;
                ProductModel current = session[ModelSessionKey] as ProductModel;
                // Created lazily on first access, so callers never get null.
                if (current == null)
                {
                    current = new ProductModel();
                    session[ModelSessionKey] = current;
                }
                return current;
            }
            set
            {
                // Used by ClearModel to swap in an empty model.
                HttpContext.Current.Session[ModelSessionKey] = value;
            }
        }
        /// <summary>
        /// Provides the table of other settings that holds the picture size limit.
        /// </summary>
        AboutSoftBLL abll = new AboutSoftBLL();
        /// <summary>
        /// IniForm runs after the base initialisation, and the picture size limit is then exposed
        /// to the page as a number of kilobytes.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            IniForm();
            // Takes the first matching settings row and its second column; at least one row named
            // IsPPictureSize must exist, or drr[0] throws.
            DataRow[] drr = abll.getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsPPictureSize'");
            Context["size"] = Convert.ToInt32(drr[0].ItemArray[1]);
        }

        /// <summary>
        /// Checks one posted picture and buffers its bytes in the session model; fileInfo.id picks
        /// slot 1 to 5, and any other id falls back to slot 1.
        /// </summary>
        [WebMethod]
        public object SaveData(FileInfo fileInfo)
        {
            string directoryPath = HttpContext.Current.Server.MapPath("~/Attachment/");
            string saveFileName = "P_" + Guid.NewGuid().ToString();
            saveFileName = saveFileName.Replace("-", "_");
            HttpPostedFile httpFile;
            switch (fileInfo.id)
            {
                case 1:
                    httpFile = fileInfo.imageFile1;
                    break;
                case 2:
                    httpFile = fileInfo.imageFile2;
                    break;
                case 3:
                    httpFile = fileInfo.imageFile3;
                    break;
                case 4:
                    httpFile = fileInfo.imageFile4;
                    break;
                case 5:
                    httpFile = fileInfo.imageFile5;
                    break;
                default:
                    httpFile = fileInfo.imageFile1;
                    break;
            }
            // The limit is read again here rather than taken from Context, and is in kilobytes.
            DataRow[] drr = abll.getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsPPictureSize'");
            int graphSize = Convert.ToInt32(drr[0].ItemArray[1]);
            int contentLength = httpFile.ContentLength;
            // Empty files are rejected before the size test; with graphSize 100 the upper bound is
            // 102400 bytes, so a 102401-byte file is rejected and a 102400-byte file passes.
            if (contentLength == 0)
            {
                throw new Exception("上传的文件" + fileInfo.id + "不存在或没有内容");
            }
            else if (contentLength > graphSize * 1024)
            {
                throw new Exception(string.Format("上传文件大小不能超过{0}KB", graphSize));
            }
            // The extension is upper-cased, so ".jpg" and ".JPG" both pass, while ".jpeg" becomes
            // ".JPEG" and is rejected.
            string fileEx = System.IO.Path.GetExtension(httpFile.FileName).ToUpper();//获取文件格式
            if ((fileEx != ".GIF") && (fileEx != ".JPG") && (fileEx != ".PNG"))
            {
                throw new Exception("请上传jpg、png、gif格式的图片");
            }
            //使用流的形式直接保存到表中
            int fileLength = 0;
            byte[] com;
            // The whole stream is read into one array; the using block disposes the stream
            // afterwards.
            using (Stream stream = httpFile.InputStream)
            {
                fileLength = (int)stream.Length;
                com = new byte[fileLength];
                stream.Read(com, 0, fileLength);
            }
            // The bytes stay in the session model until Save succeeds, ClearModel runs or
            // DeleteNewGraph empties the slot.
            switch (fileInfo.id)
            {
                case 1:
                    model.Pic1 = com;
                    break;
                case 2:
                    model.Pic2 = com;
                    break;
                case 3:
                    model.Pic3 = com;
                    break;
                case 4:
                    model.Pic4 = com;
                    break;
                case 5:
                    model.Pic5 = com;
                    break;
                default:
                    model.Pic1 = com; ;
                    break;
            }

            // The caller receives no file name back; the picture is identified only by its slot
            // number.
            return string.Empty;
        }

        /// <summary>
        /// Fills Context for the form; pageParams must hold Type, and only New, Copy and Modify set
        /// the data sources, while any other value leaves them unset.
        /// </summary>
        private void IniForm()
        {
            string type = pageParams["Type"].ToString();
            IHashObject operatorLimit = new HashObject();
            Context["LabelStyle"] = D9Settings.LabelStyle;
            Context["PropertyM"] = ConfigData.GeteValue<bool>(ConfigKey.PropertyM);
            Context["ShowWhsPt"] = ConfigData.GeteValue<bool>(ConfigKey.IsWhsPt);
            Context["AutoGoodsName"] = ConfigData.GeteValue<bool>(ConfigKey.IsAutoWritePtype);
            // The path is shown only when modifying an existing product.
            Context["PathVisible"] = type == "Modify";
            Context["Path"] = string.Empty;
            Context["UseUnitID"] = 0;
            Context["ModifyLimits"] = true;
            // Same test that Save uses to decide whether online-store syncing is allowed.
            Context["HasOSLimit"] = EShopZT.DBName == SessionManager.DBName && EShopZT.IsBindCompany();
            Context["HasSerialLimit"] = ConfigData.GeteValue<bool>(ConfigKey.OpenSerialNo);
            Context["CanSetSerial"] = true;
            // True only when the cost method setting equals 3, where 1 is used if it is not set.
            Context["CostMethodLimit"] = ConfigData.GeteValue<int>(ConfigKey.CostMethod, 1) == 3;
            Context["IsUseService"] = ConfigData.GeteValue<bool>(ConfigKey.OpenServer);
            // If GoodsID is absent, goodsId ends up as 0 or null, and both convert to 0.
            object goodsId = 0;
            pageParams.TryGetValue("GoodsID", out goodsId);
            // With no GoodsID this checks product 0.
            Context["IsServerEnable"] = new ProductInfo().CheckServiceGoods(Convert.ToInt32(goodsId));
            var d9Ztinfo = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            // VersionCategory must be numeric or int.Parse throws.
            Context["IsBaseVersion"] = int.Parse(d9Ztinfo.VersionCategory) > 1;
            IniPriceColumn();
            ProductInfo productHander = new ProductInfo();
            if (type == "New")
            {
                // A new product starts with cost method 2 only when that is the configured method;
                // any other setting, such as 3, becomes 1.
                pageParams["CostMethod"] = ConfigData.GeteValue<int>(ConfigKey.CostMethod, 1) == 2 ? 2 : 1;
                pageParams["DateType"] = 1;
                // For a new product the form is bound straight to the query parameters.
                Context["DataSource"] = pageParams;
                Context["PriceGridDataSource"] = GetPtypeEmptyUnit();
                Context["StockGridDataSource"] = null;
                Context["BtypeGridDataSource"] = null;
                Context["IsService"] = false;
                Context["IsDateTypeEnable"] = true;
            }
            else if (type == "Copy" || type == "Modify")
            {
                // Loads the stored product; GoodsID must be present and convertible to an int.
                operatorLimit = productHander.GetFromData(Convert.ToInt32(pageParams["GoodsID"]), type);
                // PtypeUnit pads the stored price rows to three unit rows so the grid always has
                // the base unit and two auxiliary units.
                Context["PriceGridDataSource"] = PtypeUnit(operatorLimit.GetValue<DataTable>("GoodsPrice"));
                Context["StockGridDataSource"] = operatorLimit.GetValue<DataTable>("StockGridDataSource");
                Context["BtypeGridDataSource"] = operatorLimit.GetValue<DataTable>("BtypeGridDataSource");
                operatorLimit["Type"] = type;
                // A copy keeps the loaded fields but takes its product number from the page
                // parameters.
                if (type == "Copy")
                {
                    operatorLimit["GoodsNo"] = pageParams["GoodsNo"];
                    Context["DataSource"] = operatorLimit;
                }
                else
                {
                    operatorLimit["imageName1"] = operatorLimit["imageName1"];
                    operatorLimit["imageName2"] = operatorLimit["imageName2"];
                    operatorLimit["imageName3"] = operatorLimit["imageName3"];
                    operatorLimit["imageName4"] = operatorLimit["imageName4"];
                    operatorLimit["imageName5"] = operatorLimit["imageName5"];
                    operatorLimit["Graph1"] = operatorLimit["Graph1"];
                    operatorLimit["Graph2"] = operatorLimit["Graph2"];
                    operatorLimit["Graph3"] = operatorLimit["Graph3"];
                    operatorLimit["Graph4"] = operatorLimit["Graph4"];
                    operatorLimit["Graph5"] = operatorLimit["Graph5"];
                    Context["DataSource"] = operatorLimit;
                    // Property management stays on only when it is enabled globally and on this
                    // product.
                    Context["PropertyM"] = (bool)Context["PropertyM"] && (bool)operatorLimit["PropertyM"];
                    Context["UseUnitID"] = operatorLimit["UseUnitID"];
                    // The modify permission comes from the caller's page parameters, not from the
                    // loaded product.
                    Context["ModifyLimits"] = pageParams["ModifyLimits"];
                    Context["CostMethodLimit"] = (bool)Context["CostMethodLimit"] && new ProductInfo().CheckCostMethod(Convert.ToInt32(pageParams["GoodsID"]));
                }
                // Serial numbers can be set only when CheckInOutBillUsed returns true and the
                // product is not a service item.
                Context["CanSetSerial"] = new ProductInfo().CheckInOutBillUsed(Convert.ToInt32(pageParams["GoodsID"])) && !(bool)operatorLimit["IsService"];
                Context["IsService"] = operatorLimit["IsService"];
                // A service item switches off warehouse positions, the cost method limit, property
                // management and the date type field.
                Context["ShowWhsPt"] = (bool)Context["ShowWhsPt"] && !(bool)operatorLimit["IsService"];
                Context["CostMethodLimit"] = (bool)Context["CostMethodLimit"] && !(bool)operatorLimit["IsService"];
                Context["PropertyM"] = (bool)Context["PropertyM"] && !(bool)operatorLimit["IsService"];
                Context["IsDateTypeEnable"] = !(bool)operatorLimit["IsService"];
            }
            // New products query custom items for id 0.
            Context["CustomItems"] = productHander.QueryCustomItems(type == "New" ? 0 : Convert.ToInt32(pageParams["GoodsID"]));
            // These three flags are also handed to client script through AddClientContext.
            AddClientContext("HasWhsPt", ConfigData.GeteValue<bool>(ConfigKey.IsWhsPt), true);
            AddClientContext("CostMethodLimit", Context["CostMethodLimit"], true);
            AddClientContext("PropertyM", Context["PropertyM"], true);
            NewD9Settings newD9Settings = D9DitSettingsSession.GetDitSessionValue();
            Context["TaxRateDit"] = newD9Settings.TaxRateDit;
            // The zero-fill width equals the tax rate digits only when zero filling is on; for
            // example, 2 digits with zero fill on gives 2, and otherwise 0.
            Context["TaxRateFillZero"] = newD9Settings.IsDiscountZeroFill ? newD9Settings.TaxRateDit : 0;
            Context["ConvfactorScale"] = ConfigData.GeteValue<int>(ConfigKey.ConvfactorScale, 6);
            bool isPricePrecision = ConfigData.GeteValue<bool>(ConfigKey.IsPricePrecision);
            // Price decimals use the conversion factor scale, with a default of 0 here instead of
            // the 6 above, and are 0 when price precision is off.
            Context["DecimalDigits"] = isPricePrecision ? ConfigData.GeteValue<int>(ConfigKey.ConvfactorScale, 0) : 0;
        }
        /// <summary>
        /// Exposes five permission flags as V plus the permission id, the extra price columns, and
        /// a display name for each price as PriceName plus its PriceID, for example PriceName3.
        /// </summary>
        private void IniPriceColumn()
        {
            // One lookup fetches all five permissions, and GetAllowLimit then reads each one out.
            Galbenia.Web.Script.IHashObject operatorLimit = D9.BLL.Login.OperatorLimit.GetLimit(D9.BLL.Login.OperatorLimit.LimitKey.jurID, new int[5]
      {
        1131010,
        1131110,
        1131210,
        1131310,
        1131410
      });
            Context["V1131010"] = this.GetAllowLimit(operatorLimit, 1131010);
            Context["V1131110"] = this.GetAllowLimit(operatorLimit, 1131110);
            Context["V1131210"] = this.GetAllowLimit(operatorLimit, 1131210);
            Context["V1131310"] = this.GetAllowLimit(operatorLimit, 1131310);
            Context["V1131410"] = this.GetAllowLimit(operatorLimit, 1131410);
            this.GetDIYPriceLimit();
            foreach (DataRow row in new ProductInfo().GetPriceInfo().Rows)
            {
                string key = "PriceName" + row["PriceID"].ToString();
                Context[key] = row["DisplayName"].ToString();
            }
        }

        /// <summary>
        /// Maps the fifteen permission ids in order onto Price6 to Price20; a column is shown only
        /// when its display flag is set and the operator holds the matching permission.
        /// </summary>
        private void GetDIYPriceLimit()
        {
            Galbenia.Web.Script.IHashObject operatorLimit = D9.BLL.Login.OperatorLimit.GetLimit(D9.BLL.Login.OperatorLimit.LimitKey.jurID, new int[15]
            {
        1132010,
        1132110,
        1132210,
        1132310,
        1132410,
        1132510,
        1132610,
        1132710,
        1132810,
        1132910,
        1133010,
        1133110,
        1133210,
        1133310,
        1133410
            });
            Galbenia.Web.Script.IHashObject hasDisplay = new ProductInfo().GetPriceHasDisplay();
            // For example, PriceDisP6 needs both the Price6 display flag and permission 1132010;
            // if the flag is off, the permission is not checked.
            Context["PriceDisP6"] = hasDisplay.GetValue<bool>("Price6") ? this.GetAllowLimit(operatorLimit, 1132010) : false;
            Context["PriceDisP7"] = hasDisplay.GetValue<bool>("Price7") ? this.GetAllowLimit(operatorLimit, 1132110) : false;
            Context["PriceDisP8"] = hasDisplay.GetValue<bool>("Price8") ? this.GetAllowLimit(operatorLimit, 1132210) : false;
            Context["PriceDisP9"] = hasDisplay.GetValue<bool>("Price9") ? this.GetAllowLimit(operatorLimit, 1132310) : false;
            Context["PriceDisP10"] = hasDisplay.GetValue<bool>("Price10") ? this.GetAllowLimit(operatorLimit, 1132410) : false;
            Context["PriceDisP11"] = hasDisplay.GetValue<bool>("Price11") ? this.GetAllowLimit(operatorLimit, 1132510) : false;
            Context["PriceDisP12"] = hasDisplay.GetValue<bool>("Price12") ? this.GetAllowLimit(operatorLimit, 1132610) : false;
            Context["PriceDisP13"] = hasDisplay.GetValue<bool>("Price13") ? this.GetAllowLimit(operatorLimit, 1132710) : false;
            Context["PriceDisP14"] = hasDisplay.GetValue<bool>("Price14") ? this.GetAllowLimit(operatorLimit, 1132810) : false;
            Context["PriceDisP15"] = hasDisplay.GetValue<bool>("Price15") ? this.GetAllowLimit(operatorLimit, 1132910) : false;
            Context["PriceDisP16"] = hasDisplay.GetValue<bool>("Price16") ? this.GetAllowLimit(operatorLimit, 1133010) : false;
            Context["PriceDisP17"] = hasDisplay.GetValue<bool>("Price17") ? this.GetAllowLimit(operatorLimit, 1133110) : false;
            Context["PriceDisP18"] = hasDisplay.GetValue<bool>("Price18") ? this.GetAllowLimit(operatorLimit, 1133210) : false;
            Context["PriceDisP19"] = hasDisplay.GetValue<bool>("Price19") ? this.GetAllowLimit(operatorLimit, 1133310) : false;
            Context["PriceDisP20"] = hasDisplay.GetValue<bool>("Price20") ? this.GetAllowLimit(operatorLimit, 1133410) : false;
        }
        /// <summary>
        /// User id 1 is granted every permission; otherwise the id is looked up as a string key,
        /// and a missing key gives false.
        /// </summary>
        private bool GetAllowLimit(IHashObject obj, int id)
        {
            if (SessionManager.UserID == 1) return true;
            object o;
            return obj.TryGetValue(id.ToString(), out o) && Convert.ToBoolean(o);
        }

        /// <summary>
        /// 修改商品单位Label
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataTable PtypeUnit(DataTable dt)
        {
            // Adds the label column; the table must not already have a column with this name, and
            // it must have Convfactor, UnitID, Unit and BarCode columns for the padding below.
            dt.Columns.Add("unitbasename");
            foreach (DataRow dr in dt.Rows)
            {
                // Reads the unit number from the first column; values other than 1, 2 or 3 leave
                // the label empty.
                switch (Convert.ToInt32(dr.ItemArray[0]))
                {
                    case 1:
                        dr["unitbasename"] = "基本单位";
                        break;
                    case 2:
                        dr["unitbasename"] = "辅助单位1";
                        break;
                    case 3:
                        dr["unitbasename"] = "辅助单位2";
                        break;
                }
            }
            // Pads to three unit rows: an empty table gets a base unit named Pcs with factor 1 and
            // two blank auxiliary units, one row gets units 2 and 3 added, two rows get unit 3,
            // and three or more are left as they are.
            if (dt.Rows.Count == 0)
            {
                DataRow unitRow = dt.NewRow();
                unitRow["unitbasename"] = "基本单位";
                unitRow["Convfactor"] = 1;
                unitRow["UnitID"] = 1;
                unitRow["Unit"] = "Pcs";
                unitRow["BarCode"] = string.Empty;
                dt.Rows.Add(unitRow);
                unitRow = dt.NewRow();
                unitRow["unitbasename"] = "辅助单位1";
                unitRow["UnitID"] = 2;
                unitRow["BarCode"] = string.Empty;
                dt.Rows.Add(unitRow);
                unitRow = dt.NewRow();
                unitRow["unitbasename"] = "辅助单位2";
                unitRow["UnitID"] = 3;
                unitRow["BarCode"] = string.Empty;
                dt.Rows.Add(unitRow);

            }
            else if (dt.Rows.Count == 1)
            {
                DataRow unitRow = dt.NewRow();
                unitRow["unitbasename"] = "辅助单位1";
                unitRow["UnitID"] = 2;
                unitRow["BarCode"] = string.Empty;
                dt.Rows.Add(unitRow);
                unitRow = dt.NewRow();
                unitRow["unitbasename"] = "辅助单位2";
                unitRow["UnitID"] = 3;
                unitRow["BarCode"] = string.Empty;
                dt.Rows.Add(unitRow);
            }
            else if (dt.Rows.Count == 2)
            {
                DataRow unitRow = dt.NewRow();
                unitRow["unitbasename"] = "辅助单位2";
                unitRow["UnitID"] = 3;
                unitRow["BarCode"] = string.Empty;
                dt.Rows.Add(unitRow);
            }
            return dt;
        }

        /// <summary>
        /// The same three-unit layout as PtypeUnit, built as hash objects for a new product, with
        /// the base unit as the default for buying, selling and stock.
        /// </summary>
        private static IList GetPtypeEmptyUnit()
        {
            IList unitInfo = new List<IHashObject>();
            IHashObject unit = new HashObject();
            unit["unitbasename"] = "基本单位";
            unit["Convfactor"] = 1;
            unit["UnitID"] = 1;
            unit["Unit"] = "Pcs";
            unit["BarCode"] = string.Empty;
            unit["IsBuyDefaultUnit"] = true;
            unit["IsSaleDefaultUnit"] = true;
            unit["IsStockDefaultUnit"] = true;
            unitInfo.Add(unit);
            unit = new HashObject();
            unit["unitbasename"] = "辅助单位1";
            unit["UnitID"] = 2;
            unit["BarCode"] = string.Empty;
            unitInfo.Add(unit);
            unit = new HashObject();
            unit["unitbasename"] = "辅助单位2";
            unit["UnitID"] = 3;
            unit["BarCode"] = string.Empty;
            unitInfo.Add(unit);
            return unitInfo;
        }
        [WebMethod]
        public IResultData Save(IHashObject obj)
        {
            // Copies the posted fields onto the session model, so picture bytes buffered earlier
            // by SaveData stay on it.
            obj.ConvertFields(model);
            model.PriceList = obj.GetValue<IList>("PriceList");
            model.WhsList = obj.GetValue<IList>("WhsList");
            model.BtypeList = obj.GetValue<IList>("BtypeList");
            IResultData resultData = new ResultData();
            ProductInfo productHander = new ProductInfo();
            // A merchant code rule of 0 means no rule is chosen; no upload is attempted and a
            // notice is added to the success message.
            int upLoadFlag = OSConfigData.GeteValue<int>(OSConfigKey.MerchantCodeRule);
            bool isOS = obj.GetValue<bool>("IsOS");
            bool hasOSLimit = EShopZT.DBName == SessionManager.DBName && EShopZT.IsBindCompany();
            // A new or copied product is added locally first and uploaded only after that
            // succeeds; the new GoodsID is looked up by GoodsNo and also used as the store's outer
            // id.
            if (model.Type == "New" || model.Type == "Copy")
            {
                resultData = productHander.Add(model);
                if (resultData.IsSuccess && isOS && hasOSLimit && upLoadFlag != 0)
                {
                    int GoodsID = productHander.GetGoodsID(obj["GoodsNo"].ToString());
                    IHashObject goodModel = productHander.GetGoodsDetail(GoodsID);
                    goodModel["GoodsID"] = GoodsID;
                    goodModel["outerid"] = GoodsID;
                    // With no group id passed, pptGroupID is -1, so an upload failure still
                    // reports success and carries the reason in CustomData.
                    resultData = UpLoadGoods((HashObject)goodModel, 0, 1);
                    productHander.SaveGoodsRelationship(GoodsID);//更新升舱版商品对应表  *注意：新增商品时无论自动上传成功与否，都写入升舱版商品对应表
                }
            }
            else if (model.Type == "Modify")
            {
                // The product is synced but the form no longer marks it for the store, so it is
                // deleted from the store first, and the local update runs only if that delete
                // succeeds.
                if (productHander.CheckGoodsIsOS(model.GoodsID) && !isOS)
                {
                    IHashObject goodModel = productHander.GetGoodsDetail(obj.GetValue<int>("GoodsID", 0));
                    goodModel["GoodsID"] = obj["GoodsID"];
                    resultData = UpLoadGoods((HashObject)goodModel, 1, 0);
                    if (resultData.IsSuccess)
                    {
                        resultData = productHander.Update(model);
                        productHander.DeleteGoodsRelationship(model.GoodsID);//更新升舱版商品对应表
                    }
                    else
                    {
                        resultData.IsSuccess = false;
                        // Replaces any reason UpLoadGoods gave with a single fixed message.
                        resultData.CustomData = "商品已经在网店中被使用，不能取消【网店商品】属性！";
                    }
                }
                else if (isOS && hasOSLimit && upLoadFlag != 0)
                {
                    // Uploads a modified product from the form values rather than from the stored
                    // record.
                    IHashObject goodModel = GetUploadData(obj);
                    goodModel["GoodsID"] = obj["GoodsID"];
                    // PptGroupID defaults to 0 rather than -1, so an upload failure here counts as
                    // a save failure and the local update is skipped.
                    resultData = UpLoadGoods((HashObject)goodModel, 0, 1, obj.GetValue<int>("PptGroupID", 0));
                    if (resultData.IsSuccess)
                    {
                        resultData = productHander.Update(model);
                        if (resultData.IsSuccess && isOS && hasOSLimit && upLoadFlag != 0)
                        {
                            productHander.SaveGoodsRelationship((int)obj["GoodsID"]);//更新升舱版商品对应表
                        }
                    }
                }
                else
                {
                    resultData = productHander.Update(model);
                }
            }
            if (resultData.IsSuccess)
            {
                // A message set during upload, such as an upload failure note, is kept; otherwise
                // the standard success text is used.
                resultData.CustomData = resultData.CustomData == null ? "商品基本信息保存成功！" : resultData.CustomData;
                if (obj.GetValue<bool>("IsOS") && hasOSLimit && upLoadFlag == 0)
                {
                    resultData.CustomData += "\n商品自动上传失败：未选择商家编码生成规则！";
                }

                BaseOperatedRecordModel recordModel = new BaseOperatedRecordModel();
                recordModel.IfParentClass = 0;
                // Looks the id up by GoodsNo so the record also works for new products, whose id
                // was not known before Add.
                recordModel.BaseInfoID = productHander.GetGoodsID(obj["GoodsNo"].ToString());
                recordModel.OperateType = model.Type == "New" || model.Type == "Copy" ? "New" : "Modify";
                recordModel.BaseType = "P"; //按基本资料模块编码（P 商品资料 (Product) T供应商资料(Typed) K客户资料 (Ktype) R职员资料(Rtype)  O其他收支项资料 (Other) F经营方式资料(Fitup) W仓位资料 (Unit) A 核算项目 (Bank) J计量单位 (Unit) E 部门资料(Depart) M员工信息 (MakeProcess) B仓库 (Whs)）
                productHander.WriteOperatedRecord(recordModel);
            }
            // The model is cleared only on success, so a failed save keeps the buffered pictures
            // for a retry.
            if (resultData.IsSuccess) ClearModel();
            return resultData;
        }
        /// <summary>
        /// Pass-through to BillParentBLL; ExactKtype below works the same way.
        /// </summary>
        [WebMethod]
        public IHashObject ExactPTtype(IHashObject pageParam)
        {
            return billBll.ExactPTtype(pageParam);

        }
        [WebMethod]
        public IHashObject ExactKtype(IHashObject pageParam)
        {
            return billBll.ExactKtype(pageParam);
        }
        /// <summary>
        /// Drops all buffered fields and pictures for this session.
        /// </summary>
        [WebMethod]
        public void ClearModel()
        {
            model = new ProductModel();
        }
        /// <summary>
        /// Static, so it can be called without a page instance; it reads the current session's
        /// model and returns null for ids outside 1 to 5 or for an empty slot.
        /// </summary>
        public static byte[] GetGraph(int id)
        {
            switch (id)
            {
                case 1:
                    return model.Pic1;
                case 2:
                    return model.Pic2;
                case 3:
                    return model.Pic3;
                case 4:
                    return model.Pic4;
                case 5:
                    return model.Pic5;
            }
            return null;
        }
        /// <summary>
        /// Empties one picture slot; as in SaveData, an unknown id clears slot 1.
        /// </summary>
        [WebMethod]
        public void DeleteNewGraph(int id)
        {
            switch (id)
            {
                case 1:
                    model.Pic1 = null;
                    break;
                case 2:
                    model.Pic2 = null;
                    break;
                case 3:
                    model.Pic3 = null;
                    break;
                case 4:
                    model.Pic4 = null;
                    break;
                case 5:
                    model.Pic5 = null;
                    break;
                default:
                    model.Pic1 = null;
                    break;

            }
        }
        /// <summary>
        /// Pass-through to ProductInfo for the default warehouse position of a warehouse.
        /// </summary>
        [WebMethod]
        public IHashObject GetDefaultWhsPt(int whsID)
        {
            ProductInfo ptypBll = new ProductInfo();
            return ptypBll.GetDefaultWhsPt(whsID);
        }
        #region 商品上传
        /// <summary>
        /// Sends one product to the store API; isDelete 1 removes it there, and isUplaod is the
        /// upload state written back locally on success.
        /// </summary>
        public IResultData UpLoadGoods(HashObject obj, int isDelete, int isUplaod, int pptGroupID = -1)
        {
            IResultData res = new ResultData();
            PtypeUpNew ptypeUpTest = new PtypeUpNew();
            var goodses = ConvertPtypeEntity(obj, isDelete, -1, pptGroupID);
            var ret = ptypeUpTest.CallApi(goodses);
            // Success requires a success code and an empty PtypeResponseList; the upload state is
            // then updated for the GoodsID in obj.
            if (ret.P_Code == ProcessCode.Success && ret.ResultData.GetValue<ArrayList>("PtypeResponseList", null).Count == 0)
            {
                new ProductInfo().UpDateGoods(obj.GetValue<int>("GoodsID", 0), isUplaod);
                res.IsSuccess = true;
            }
            else if (isDelete == 0)
            {
                // Without a group id, a failed upload is still reported as success, since the
                // product was already saved locally, and only the reason is attached.
                if (pptGroupID == -1)
                {
                    res.IsSuccess = true;
                    if (ret.P_Code != ProcessCode.Success)
                    {
                        res.CustomData = "商品保存成功。\n商品自动上传失败，失败原因：\n" + ret.ErrorMsg;
                    }
                    else 
                    {
                        // The message comes from the last entry with a non-zero code; for example,
                        // with codes 0 and 5 the text comes from the code 5 entry's msg.
                        foreach (IHashObject ptypeInfo in ret.ResultData.GetValue<ArrayList>("PtypeResponseList", null))
                        {
                            if (ptypeInfo.GetValue<int>("code", 0) != 0)
                            {
                                res.CustomData = "商品保存成功。\n商品自动上传失败，失败原因：\n" + ptypeInfo.GetValue<string>("msg", string.Empty);
                            }
                        }
                    }
                }
                else
                {
                    // With a group id, any upload failure is a save failure; the API error is used
                    // when no result data came back, otherwise the last failing entry's msg, or a
                    // generic text if none gave one.
                    res.IsSuccess = false;
                    if (ret.ResultData == null)
                    {
                        res.CustomData = "商品保存失败！\n" + ret.ErrorMsg;
                    }
                    else
                    {
                        foreach (IHashObject ptypeInfo in ret.ResultData.GetValue<ArrayList>("PtypeResponseList", null))
                        {
                            if (ptypeInfo.GetValue<int>("code", 0) != 0)
                            {
                                res.CustomData = "商品保存失败！\n" + ptypeInfo.GetValue<string>("msg", string.Empty);
                            }
                        }
                        if (res.CustomData == null || res.CustomData.ToString() == string.Empty)
                        {
                            res.CustomData = "商品保存失败！";
                        }
                    }
                }
            }
            else
            {
                // Covers failed store deletions, reporting either the API error or the last
                // failing entry's msg.
                res.IsSuccess = false;
                if (ret.P_Code != ProcessCode.Success)
                {
                    res.CustomData = "删除网店商品失败，失败原因：\n" + ret.ErrorMsg;
                }
                else
                {
                    foreach (IHashObject ptypeInfo in ret.ResultData.GetValue<ArrayList>("PtypeResponseList", null))
                    {
                        if (ptypeInfo.GetValue<int>("code", 0) != 0)
                        {
                            res.CustomData = "删除网店商品失败，失败原因：\n" + ptypeInfo.GetValue<string>("msg", string.Empty);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Maps the posted form fields onto the lowercase keys that ConvertPtypeEntity reads, using
        /// each price row's Price1 as that unit's price.
        /// </summary>
        IHashObject GetUploadData(IHashObject obj)
        {
            IHashObject res = new HashObject();
            res["outerid"] = obj["GoodsID"];
            res["goodsno"] = obj["GoodsNo"];
            res["fullname"] = obj["GoodsName"];
            res["name"] = obj["GoodsAbbName"];
            res["standard"] = obj["Spec"];
            res["type"] = obj["Model"];
            res["area"] = obj["Place"];
            res["Weight"] = obj["KG"];
            res["parouterid"] = 0;
            // The first price row becomes the base unit with rate 1, the second fills the unit1
            // keys, and the third or any later row fills the unit2 keys, so a later row overwrites
            // an earlier one there.
            int i = 1;
            foreach (IHashObject unit in obj.GetValue<IList>("PriceList"))
            {
                if (i == 1)
                {
                    res["unit"] = unit["Unit"];
                    res["unitrate"] = 1;
                    res["BarCode"] = unit["BarCode"];
                    res["price"] = unit["Price1"];
                }
                else if (i == 2)
                {
                    res["unit1"] = unit["Unit"];
                    res["unitrate1"] = unit["Convfactor"];
                    res["BarCode1"] = unit["BarCode"];
                    res["price1"] = unit["Price1"];
                }
                else
                {
                    res["unit2"] = unit["Unit"];
                    res["unitrate2"] = unit["Convfactor"];
                    res["BarCode2"] = unit["BarCode"];
                    res["price2"] = unit["Price1"];
                }
                i++;
            }
            return res;
        }

        /// <summary>
        /// Builds a one-item list holding a single store entity; obj must hold non-null fullname,
        /// name, outerid, goodsno, area, type, Weight, parouterid and standard values, since
        /// ToString is called on each of them.
        /// </summary>
        public List<PtypeEntity> ConvertPtypeEntity(HashObject obj, int isDelete, int isstop = -1, int PptGroupID = -1)
        {
            List<PtypeEntity> ptypeEntityList = new List<PtypeEntity>();
            PtypeEntity ptypeEntity = new PtypeEntity();

            int upLoadFlag = OSConfigData.GeteValue<int>(OSConfigKey.MerchantCodeRule);
            ptypeEntity.FullName = obj["fullname"].ToString();
            ptypeEntity.Name = obj["name"].ToString();
            // An isstop of -1 means the value is taken from obj, with 0 when the key is missing.
            ptypeEntity.isStop = isstop == -1 ? obj.GetValue<int>("isstop", 0) : isstop;
            ptypeEntity.isDelete = isDelete;
            ptypeEntity.OuterId = obj["outerid"].ToString();//通过接口上传的时候OuterId为自己数据库中的ID
            ptypeEntity.UserCode = obj["goodsno"].ToString();
            ptypeEntity.Price = obj.GetValue<string>("price", string.Empty);
            ptypeEntity.Area = obj["area"].ToString();
            ptypeEntity.Type = obj["type"].ToString();
            ptypeEntity.weight = obj["Weight"].ToString();
            ptypeEntity.parouterid = obj["parouterid"].ToString();
            ptypeEntity.Standard = obj["standard"].ToString();
            ptypeEntity.Unit = obj["unit"] == null ? string.Empty : obj["unit"].ToString();
            ptypeEntity.barcode = obj["BarCode"] == null ? string.Empty : obj["BarCode"].ToString();
            // The merchant code rule is sent as the code type.
            ptypeEntity.xcodetype = upLoadFlag.ToString();
            List<PtypeUnits> units = new List<PtypeUnits>();
            PtypeUnits unit = new PtypeUnits();
            // An empty base unit is sent as Pcs with rate 1.
            unit.unit = ptypeEntity.Unit == string.Empty ? "Pcs" : ptypeEntity.Unit; ;
            unit.unitrate = "1";
            unit.barcode = ptypeEntity.barcode;
            unit.price = obj.GetValue<string>("price", string.Empty);
            units.Add(unit);
            // Auxiliary units are sent only under rule 2, and unit2 only when unit1 is also set;
            // for example, unit1 Box with rate 12 and an empty unit2 gives two units.
            if (upLoadFlag == 2)
            {
                if (!string.IsNullOrEmpty(obj.GetValue<string>("unit1", string.Empty)))
                {
                    unit = new PtypeUnits();
                    unit.unit = obj["unit1"].ToString();
                    unit.unitrate = obj["unitrate1"].ToString();
                    unit.barcode = obj.GetValue<string>("BarCode1", string.Empty);
                    unit.price = obj.GetValue<string>("price1", "0");
                    units.Add(unit);
                }
                if (!string.IsNullOrEmpty(obj.GetValue<string>("unit1", string.Empty)) && !string.IsNullOrEmpty(obj.GetValue<string>("unit2", string.Empty)))
                {
                    unit = new PtypeUnits();
                    unit.unit = obj["unit2"].ToString();
                    unit.unitrate = obj["unitrate2"].ToString();
                    unit.barcode = obj.GetValue<string>("BarCode2", string.Empty);
                    unit.price = obj.GetValue<string>("price2", "0");
                    units.Add(unit);
                }
            }
            ptypeEntity.Units = units;
            List<PtypeProps> skus = new List<PtypeProps>();
            // Under rule 2, SKU attributes that are not deleted are loaded by outer id and
            // property group and sent along with the product.
            if (upLoadFlag == 2)
            {
                IHashObject condition = new HashObject();
                condition["outerid"] = obj["outerid"].ToString();
                condition["isdelete"] = 0;
                var propList = new PtypeUpLoadList().GetAttribute(condition, PptGroupID);
                foreach (IHashObject item in propList)
                {
                    PtypeProps sku = new PtypeProps();
                    sku.IsDelete = Convert.ToInt32(item["isdelete"].ToString());
                    sku.OuterId = item["skuouterid"].ToString();
                    sku.SkuName = item["propname"].ToString();
                    sku.BarCode = item["BarCode"].ToString();
                    sku.proptype = item["propType"].ToString();
                    skus.Add(sku);
                }
            }
            ptypeEntity.Skus = skus;
            ptypeEntityList.Add(ptypeEntity);
            return ptypeEntityList;
        }
        #endregion 商品上传

        /// <summary>
        /// Shape of the posted upload form: id picks which of the five file fields SaveData reads,
        /// and only the first field is marked NotEmpty.
        /// </summary>
        public class FileInfo
        {
            public int id;
            [NotEmpty]
            public HttpPostedFile imageFile1;
            public HttpPostedFile imageFile2;
            public HttpPostedFile imageFile3;
            public HttpPostedFile imageFile4;
            public HttpPostedFile imageFile5;
        }
    }
}
