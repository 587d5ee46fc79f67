/*
 * Backs the production template list page. Initialize and BindLimit publish the attribute
 * captions, a size-template setting and the add, modify and delete permissions into Context.
 * DataSource feeds the grid, one page per request, from the stored procedure
 * UP_BD_QueryProTempList. Add, Update and Delete each copy the posted fields into a fresh
 * ProductionTemplateModel and pass it to the template handler, which is created once per page
 * instance. Detail rows are edited in ProductionTemplateEdit, which returns the same menu id 2521.
 */
using System.Data;
using System.Xml.Serialization;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using StructureMap;
using Galbenia.Web.Script;

using D9.BLL;
using D9.DAL;
using D9.Model;
using D9.Model.BaseInfo;
using D9.Common;
using D9.Interface;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Bill;
using Galbenia.Task;
using D9.BLL.BaseInfo;

namespace D9.Base
{
    [NeedLogin]
    public class ProductionTemplate : ReportParent
    {
        /// <summary>
        /// Passing ProduceModelBill to BaseManager gets the handler behind Add, Update and Delete.
        /// The field is set when the page object is built, so all three web methods in one instance
        /// share it.
        /// </summary>
        IBaseInfo<ProductionTemplateModel> template = BaseManager.CreateInstall<ProductionTemplateModel>(BaseInfoType.ProduceModelBill);

        public override void Initialize()
        {
            base.Initialize();
            // The second argument is the default caption, 属性一 here and 属性二 on the next line. The
            // client shows these in place of fixed attribute names.
            this.Context["Ppt1Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.颜色名称, "属性一");
            this.Context["Ppt2Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(ConfigKey.尺码名称, "属性二");
            this.Context["PropertyM"] = Context["PropertyM"] = BLL.SysSet.ConfigData.GeteValue<int>(ConfigKey.尺码模板属性);
        }

        protected override void BindLimit()
        {
            base.BindLimit();

            #region 处理权限
            // These three numbers are the permission keys this page checks. ProductionTemplateEdit
            // uses the same 1430710 and 1430810 to decide whether its form can be edited, so a
            // change here must be mirrored there.
            int Add = 1430710;
            int Modify = 1430810;
            int Delete = 1430910;
            this.Context["AddLimit"] = BLL.Login.OperatorLimit.GetLimit(Add);
            this.Context["ModifyLimit"] = BLL.Login.OperatorLimit.GetLimit(Modify);
            this.Context["DeleteLimit"] = BLL.Login.OperatorLimit.GetLimit(Delete);

            #endregion
        }

        protected override int GetMenuId()
        {
            return 2521;
        }
        /// <summary>
        /// 新增
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData Add(IHashObject data)
        {
            // The model starts empty, so only the values ConvertFields copies from the posted hash
            // reach the handler. Update and Delete build their model the same way, so the client
            // must post every field those handler calls rely on.
            ProductionTemplateModel model = new ProductionTemplateModel();
            StringHelper.ConvertFields<ProductionTemplateModel>(data, model);

            return template.Add(model);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData Update(IHashObject data)
        {
            ProductionTemplateModel model = new ProductionTemplateModel();
            StringHelper.ConvertFields<ProductionTemplateModel>(data, model);

            return template.Update(model);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IResultData Delete(IHashObject data)
        {
            ProductionTemplateModel model = new ProductionTemplateModel();
            StringHelper.ConvertFields<ProductionTemplateModel>(data, model);

            return template.Delete(model);
        }

        public override void InitializeContext()
        {

        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The delegate runs once per grid request. Paging falls back to page 1 with 15 rows
            // when the request omits it, and each text filter falls back to an empty string.
            return new GridSpPagerSource(pageParams, delegate(IHashObject re, DbHelper task)
            {
                IResultData iResultData = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@ModelName", re.GetValue<string>("ModelName", ""));
                task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));
                task.AddParameter("@GoodsID_part", re.GetValue<string>("GoodsID_part", ""));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", ""));
                task.AddParameter("@Model", re.GetValue<string>("Model", ""));

                // IsSuccess is set before the procedure runs. If ExecuteProcedure throws, the
                // exception leaves the delegate and this result is never returned.
                iResultData.IsSuccess = true;

                // The procedure's table is handed to the grid unchanged, so its column names are
                // the ones the client binds to.
                DataTable dt = task.ExecuteProcedure("UP_BD_QueryProTempList");

                iResultData.Data = dt;

                return iResultData;
            });
        }

        public override void InitializeQuery(Galbenia.Task.Task task)
        {

        }

        public override IHashObject GetSysPlan()
        {
            return null;
        }
    }
}
