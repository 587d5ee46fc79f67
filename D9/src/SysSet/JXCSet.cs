/*
 * Backs the store inventory settings page. Initialize reads the current configuration once, copies
 * selected values into Context for the view, and keeps the pre-edit values of four settings under
 * Old* keys. The remaining web methods are called by the page: SaveData hands the edited hash to
 * the configuration service, UploadPropsCfg pushes the property settings to the remote API when
 * the account is bound to a company, and QueryArea serves region lookups. Each Check* method opens
 * a Task on the session connection and reports one SysCfgDAL yes/no answer in IsSuccess.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.OSMgt;
using D9.Common;
using D9.DAL.SysSet;
using D9.Interface;
using D9.Interface.Model;
using D9.Model;
using D9.Model.OSMgt;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
using StructureMap;

namespace D9.SysSet
{
    /// <summary>
    /// 门店系统－系统设置（进销存设置）
    /// </summary>
    [NeedLogin]
    public class JXCSet : Galbenia.Web.Script.Page
    {
        #region 属性

        /// <summary>
        /// 系统配置接口
        /// </summary>
        private ISysCfg m_SysCfg = ObjectFactory.GetInstance<D9.Interface.ISysCfg>();
        #endregion

        #region 初始化数据

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // InitForm runs after the base setup has finished.
            InitForm();
        }

        /// <summary>
        /// 初始化页面表单
        /// </summary>
        private void InitForm()
        {
            // The whole configuration record arrives as one hash, and the same object becomes
            // formData, so the Old* keys added below go to the page together with the form values.
            IHashObject hashObj = (IHashObject)m_SysCfg.Query<ConfigManagerModel>(new ConfigManagerModel()).Data;
            //变更前的状态
            hashObj["OldAT"] = hashObj["AccountType"];
            hashObj["OldSNoMgt"] = hashObj["SerialNoMgt"];
            hashObj["OldIsNegative"] = hashObj["IsNegative"];
            hashObj["OldCM"] = hashObj["CostMethod"];
            Context["formData"] = hashObj;
            // PList starts as a table with one placeholder row; region lists are served separately
            // by QueryArea.
            Context["PList"] = GetEmptySource();
            Context["Province"] = hashObj["Province"];
            Context["City"] = hashObj["City"];
            Context["Area"] = hashObj["Area"];

            //属性设置
            bool isHasUpload = hashObj.GetValue<bool>("IsHasUpload");
            bool isHasProperty1 = hashObj.GetValue<bool>("IsHasProperty1");
            bool isHasProperty2 = hashObj.GetValue<bool>("IsHasProperty2");
            bool isIDRuleWithoutPpt = hashObj.GetValue<bool>("IsIDRuleWithoutPpt");
            // A property slot is shown when it is enabled on its own, or when properties were
            // uploaded and the ID rule does not exclude them; for example, IsHasProperty1 false,
            // IsHasUpload true and IsIDRuleWithoutPpt false give true.
            Context["IsHasProperty1"] = isHasProperty1 || (isHasUpload&&!isIDRuleWithoutPpt);
            Context["IsHasProperty2"] = isHasProperty2 || (isHasUpload&&!isIDRuleWithoutPpt);
            // The single | joins the two slot flags first, so this is true when either slot is
            // enabled or the upload case holds.
            Context["IsHasProperty"] = isHasProperty1 | isHasProperty2 || (isHasUpload && !isIDRuleWithoutPpt);
            Context["IsChangeAT"] = hashObj["IsChangeAT"];
            Context["IsWhsPtEnable"] = hashObj["IsWhsPtEnable"];//仓库停启用
            //负库存金额选项
            Context["NegativeTotalEnable"] = hashObj.GetValue<int>("IsNegative") == 0;
            Context["IsAutoDP"] = hashObj.GetValue<int>("AutoDayPaid") == 1;   //是否自动日结
            Context["CodeRule"] = OSConfigData.GeteValue(OSConfigKey.MerchantCodeRule, null);
            Context["IsShowUseServiceGoods"] = hashObj.GetValue<bool>("UseServiceGoods");          //门店商品服务商品是否启用
            Context["IsShowAllowQueryHisData"] = hashObj.GetValue<bool>("AllowQueryHisData");//启用历史数据查询
            Context["IsMustRecordedSubUnit"] = hashObj.GetValue<bool>("MustRecordedSubUnit");//门店商品建档时启用录入副计量单位
            //带出当前版本控制Context["IsBaseVersion"]==true显示流通店版本,false不显示
            //Context["IsFlagShip"]是旗舰版,False不是旗舰版
            D9ZTInfoModel ztInfoModel = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            // VersionCategory must parse as an integer, or Initialize throws. A value of 0 sets
            // both flags false, 1 sets only IsBaseVersion, and 2 or more sets both.
            Context["IsBaseVersion"] = int.Parse(ztInfoModel.VersionCategory) > 0;
            Context["IsFlagShip"] = int.Parse(ztInfoModel.VersionCategory) > 1;
            //税率小数位数
            Context["TaxRateDit"] = D9DitSettingsSession.GetDitSessionValue().TaxRateDit;
        }

        #endregion
        #region 保存数据
        /// <summary>
        /// 保存进销存设置
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData SaveData(IHashObject hashObj)
        {
            // The edited hash is passed to the service unchanged, and the service's result is
            // returned as it is.
            return m_SysCfg.Update(hashObj);
        }
        #endregion
        #region 上传属性配置信息
        /// <summary>
        /// 上传门店属性配置信息
        /// </summary>
        [WebMethod]
        public IResultData UploadPropsCfg(IHashObject hashObj)
        {
            IResultData result = new ResultData();
            // Without a bound company the upload is skipped and reported as a success with empty
            // CustomData, so the caller gets no message.
            if (!EShopZT.IsBindCompany())
            {
                result.IsSuccess = true;
                result.CustomData = string.Empty;
                return result;
            }
            //调用接口属性配置上传
            ApiResult queryApiResult = new ApiResult();
            PropsCfgUpload queryInterface = new PropsCfgUpload();
            PropsCfgEntity queryEntity = new PropsCfgEntity();
            // PropertyM switches the property configuration on or off; the two names come from the
            // form's BDPropertyName1 and BDPropertyName2 keys.
            queryEntity.CfgEnabled = hashObj.GetValue<bool>("PropertyM");
            queryEntity.PropsCfg1Name = hashObj.GetValue<string>("BDPropertyName1");
            queryEntity.PropsCfg2Name = hashObj.GetValue<string>("BDPropertyName2");
            try
            {
                queryApiResult = queryInterface.CallApi(queryEntity);
                // Dzt_Code 0 means success; the success message begins with a newline.
                if (queryApiResult.Dzt_Code == 0)
                {
                    result.IsSuccess = true;
                    result.CustomData = "\n属性配置上传成功！";
                }
                else
                {
                    result.IsSuccess = false;
                    // Every full-width exclamation mark is removed from the API's error text, so
                    // "A！B！" becomes "AB"; the IndexOf test only skips Replace when there is none.
                    result.CustomData = queryApiResult.ErrorMsg.IndexOf("！") >= 0 ? queryApiResult.ErrorMsg.Replace("！", "") : queryApiResult.ErrorMsg;
                }
                return result;
            }
            catch (Exception ex)
            {
                // Only the message of the caught exception is carried into the new one, after the
                // save-failure prefix.
                throw new Exception("保存失败：属性配置上传失败，" + ex.Message);
            }
        }
        #endregion
        #region 查询省市区
        /// <summary>
        /// Region lookups are passed straight to the configuration service.
        /// </summary>
        [WebMethod]
        public IResultData QueryArea(IHashObject obj)
        {
            return m_SysCfg.QueryArea(obj);
        }

        /// <summary>
        /// 获取一个空数据源
        /// </summary>
        /// <returns></returns>
        private DataTable GetEmptySource()
        {

            // The table has AreaID as int and AreaName as string, and its single row holds -1 and
            // an empty name as a placeholder entry.
            DataTable source = new DataTable() { Columns = { 
                                                                { "AreaID",typeof(int)},
                                                                { "AreaName",typeof(string)}
                                                            } 
            };
            DataRow row = source.NewRow();
            row["AreaID"] = -1;
            row["AreaName"] = string.Empty;
            source.Rows.Add(row);
            return source;
        }
        #endregion

        #region 检查是否有调货单
        /// <summary>
        /// 是否有调货单
        /// </summary>
        [WebMethod]
        public IResultData CheckAllotCondition()
        {
            // Each Check* method follows this shape: get a ResultData from the container, ask
            // SysCfgDAL one question inside a Task on the session connection, and return the
            // answer as IsSuccess; the Task is disposed before the method returns.
            var result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // IsSuccess carries the DAL's boolean answer about transfer orders, not whether
                // the call itself worked.
                result.IsSuccess = new SysCfgDAL(task).CheckAllotCondition();
            }
            return result;
        }
        #endregion
        #region 检查能否变更序列号管理
        /// <summary>
        /// 能否变更序列号管理
        /// </summary>
        [WebMethod]
        public IResultData CheckSNoCondition()
        {
            var result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Same pattern; here the answer is whether serial-number management may be
                // changed.
                result.IsSuccess = new SysCfgDAL(task).CheckSNoCondition();
            }
            return result;
        }
        #endregion
        #region 检查能否变是否启用过滥库存
        [WebMethod]
        public IResultData CheckUsedCondition(int checkType)
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // checkType is passed through unchanged and selects which usage check the DAL
                // runs.
                result.IsSuccess = new SysCfgDAL(task).CheckUsedCondition(checkType);
            }
            return result;
        }
        #endregion
        #region 检查是否有负库存商品
        /// <summary>
        /// 检查是否有负库存商品
        /// </summary>
        [WebMethod]
        public IResultData CheckIsHasNegative()
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The answer comes from QueryIsHasNegative and concerns goods with negative stock.
                result.IsSuccess = new SysCfgDAL(task).QueryIsHasNegative();
            }
            return result;
        }
        #endregion

        #region 检查修改成本方法
        /// <summary>
        /// 检查修改成本方法
        /// </summary>
        [WebMethod]
        public IResultData CheckHasDifMethod(int costMethod)
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // costMethod is passed unchanged, and the DAL decides from it whether the answer
                // is true.
                result.IsSuccess = new SysCfgDAL(task).CheckHasDifMethod(costMethod);
            }
            return result;
        }

        #endregion
        #region 门店商品服务商品是否启用
        /// <summary>
        /// / 门店商品服务商品是否启用检查
        /// </summary>
        [WebMethod]
        public IResultData CheckIsHaveServiceGoods()
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The answer concerns service goods, the setting that Initialize exposes as
                // IsShowUseServiceGoods.
                result.IsSuccess = new SysCfgDAL(task).CheckIsHaveServiceGoods();
            }
            return result;
        }
        #endregion
        #region 检查能否修改进销存小数位
        /// <summary>
        /// 检查能否修改数量进小数位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData CheckQtyDigitCanSet()
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The five digit checks from here on differ only in the DAL method they call:
                // quantity, unit price, discount, tax rate and conversion rate.
                result.IsSuccess = new SysCfgDAL(task).CheckQtyDigitCanSet();
            }
            return result;
        }
        /// <summary>
        /// 检查能否修改单价小数位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData CheckPriceDigitCanSet()
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Unit-price digits; same Task and IsSuccess handling as the quantity check.
                result.IsSuccess = new SysCfgDAL(task).CheckPriceDigitCanSet();
            }
            return result;
        }

        /// <summary>
        /// 检查能否修改折扣小数位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData CheckDiscountDigitCanSet()
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Discount digits; same Task and IsSuccess handling as the quantity check.
                result.IsSuccess = new SysCfgDAL(task).CheckDiscountDigitCanSet();
            }
            return result;
        }

        /// <summary>
        /// 检查能否修改税率小数位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData CheckTaxDigitCanSet()
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Tax-rate digits, which relate to the TaxRateDit value that Initialize places in
                // Context.
                result.IsSuccess = new SysCfgDAL(task).CheckTaxDigitCanSet();
            }
            return result;
        }

        /// <summary>
        /// 检查能否修改换算比小数位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData CheckConRateDigitCanSet()
        {
            IResultData result = ObjectFactory.GetInstance<ResultData>();

            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Conversion-rate digits; same Task and IsSuccess handling as the quantity check.
                result.IsSuccess = new SysCfgDAL(task).CheckConRateDigitCanSet();
            }
            return result;
        }

        #endregion

       
    }

}
