/*
 * Supplies the member card type list page. Initialize loads the grid from VipCardTypeBLL with a
 * null argument and stores the print, add, modify and delete permission objects in Context. Delete
 * and SetDefult pass the request straight to VipCardTypeBLL and return its answer.
 */
using D9.Base;
using Galbenia.Web.Ajax;
using D9.Model.Vip;
using D9.BLL;
using D9.BLL.Vip;
using D9.Interface.Model;
using D9.DAL;
using D9.BLL.Login;
namespace D9.Report.Vip
{
    /// <summary>
    /// 会员卡类型列表面板
    /// </summary>
    [Galbenia.Web.Script.NeedLoginAttribute]
    public class VipCardTypeList : BasePageParent
    {
        /// <summary>
        /// 初始化页面
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //表格的数据源
            Context["GridDataSource"] = new VipCardTypeBLL().PageDataSource<object>(null);
            Context["PrintLimit"] = OperatorLimit.GetLimit(2020011);
            Context["AddLimit"] = OperatorLimit.GetLimit(2030010);
            // Key 2030110 is also the modify permission the edit page checks for users other than
            // id 1.
            Context["ModifyLimit"] = OperatorLimit.GetLimit(2030110);
            Context["DeleteLimit"] = OperatorLimit.GetLimit(2030210);
        }

        protected override int GetMenuId()
        {
            // The edit page looks up its permissions under this same menu id.
            return 5002;
        }

        /// <summary>
        /// 删除会员卡类型对象
        /// </summary>
        [WebMethod]
        public IResultData Delete(VipCardType model)
        {
            VipCardTypeBLL vipCardBll = new VipCardTypeBLL();
            return vipCardBll.Delete(model);
        }

        /// <summary>
        /// 设定默认会员卡类型
        /// </summary>
        /// <param name="VipCardTypeID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool SetDefult(int VipCardTypeID)
        {
            return new VipCardTypeBLL().SetDefult(VipCardTypeID);
        }

    }
}
