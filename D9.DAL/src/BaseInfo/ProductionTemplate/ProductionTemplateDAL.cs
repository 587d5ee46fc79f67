/*
 * Reads and writes production templates through stored procedures: a name check, saving a header
 * with its detail rows, listing, deleting, and loading the data for one template, its inventory or
 * its draft bills. Add and Update differ only in the header procedure they pass to Save. Save runs
 * that procedure first, takes the BillNo through ReturnedID, writes it back into the model, and
 * then saves the detail rows under that number. Methods that take a hash object or a model turn
 * each entry into a named parameter through AddAll before running the procedure.
 */
namespace D9.DAL.BaseInfo.ProductionTemplate
{
    using System.Data;
    using D9.Interface.Model;
    using D9.Model.BaseInfo;
    using Galbenia.Web.Script;
    using StructureMap;

    /// <summary>
    /// 加工（颜色分码）模板：模板头和明细由 UP_BD_*ProTemp* 存储过程读写，列表和单据数据用页面已用的
    /// UP_BD_QueryProTempList、UP_BD_QueryProTempData
    /// </summary>
    public class ProductionTemplateDAL : DALParent
    {
        /// <summary>
        /// 模板名称是否已被其它模板使用
        /// </summary>
        public bool CheckData(ProductionTemplateModel model)
        {
            Db.AddParameter("@ModelName", model.ModelName);
            Db.AddParameter("@BillNo", model.BillNo);
            // A return value above zero means another template already uses the name; zero or a
            // negative value counts as free.
            return Db.ExecuteReturnValueProcedure("UP_BD_CheckProTempName") > 0;
        }

        /// <summary>
        /// 新增模板：头返回 BillNo，明细逐行写入
        /// </summary>
        public IResultData Add(ProductionTemplateModel model)
        {
            return Save(model, "UP_BD_SaveProTemp");
        }

        /// <summary>
        /// 修改模板：明细整体重写
        /// </summary>
        public IResultData Update(ProductionTemplateModel model)
        {
            return Save(model, "UP_BD_UpdateProTemp");
        }

        private IResultData Save(ProductionTemplateModel model, string procedureName)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            DataTable dt = Db.ExecuteProcedure(procedureName, BaseInfoSql.ToParams(model));
            // This must come before SaveItems, because the detail rows are keyed by the BillNo
            // that the header procedure produces. The model keeps its own BillNo as the fallback.
            model.BillNo = BaseInfoSql.ReturnedID(dt, "BillNo", model.BillNo);
            BaseInfoSql.SaveItems(Db, model.DetailList, "BillNo", model.BillNo, "UP_BD_SaveProTempDetail");
            result.IsSuccess = true;
            // The caller gets the template's number, which is newly assigned when a template is
            // added.
            result.CustomData = model.BillNo;
            return result;
        }

        /// <summary>
        /// 模板列表
        /// </summary>
        public DataTable GetData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_QueryProTempList", param);
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        public IResultData Delete(ProductionTemplateModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            Db.AddParameter("@BillNo", model.BillNo);
            Db.ExecuteProcedure("UP_BD_DeleteProTemp");
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 模板数据（头和明细）
        /// </summary>
        public DataTable[] GetTemplateData(IHashObject param)
        {
            // Each entry becomes a parameter with an @ prefix: key BillNo becomes @BillNo.
            AddAll(param);
            // ExecuteProcedureEx returns every result set as a separate table, so the header and
            // the detail rows come back together.
            return Db.ExecuteProcedureEx("UP_BD_QueryProTempData");
        }

        /// <summary>
        /// 模板商品的存货（flag 为 true 时带上其它属性值）
        /// </summary>
        public DataTable GetInventoryData(ProductionTemplateModel model, bool flag)
        {
            AddAll(BaseInfoSql.ToParams(model));
            Db.AddParameter("@Flag", flag);
            return Db.ExecuteProcedure("UP_BD_QueryProTempInventory");
        }

        /// <summary>
        /// 由模板生成草稿单的数据（type：1 领料草稿单，2 生产入库草稿单）
        /// </summary>
        public DataTable[] initDraftData(ProductionTemplateModel model, int type)
        {
            AddAll(BaseInfoSql.ToParams(model));
            Db.AddParameter("@Type", type);
            return Db.ExecuteProcedureEx("UP_BD_InitProTempDraft");
        }

        private void AddAll(IHashObject param)
        {
            // With a null param no parameter is added, and the procedure runs with only the
            // parameters added before.
            if (param == null)
            {
                return;
            }
            foreach (var pair in param)
            {
                Db.AddParameter("@" + pair.Key, pair.Value);
            }
        }
    }
}
