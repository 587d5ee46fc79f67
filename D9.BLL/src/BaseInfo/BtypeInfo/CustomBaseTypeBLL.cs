/*
 * Saves and deletes custom-base-type records through CustomBaseTypeDAL; no transaction or
 * CreateDbHelper scope is opened here.
 */
using StructureMap;
using D9.Interface;
using D9.DAL.BaseInfo;
using D9.DAL;
using D9.Interface.Model;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;


namespace D9.BLL.BaseInfo.BtypeInfo
{
    /// <summary>
    /// 自定义属性类型BLL
    /// </summary>
    [PluggableAttribute("CustomBaseTypeBLL")]
    [AutoCreateDAL]
    public class CustomBaseTypeBLL : BaseInfoParent<CustomBaseTypeDAL, CustomBaseTypeModel>
    {
        public CustomBaseTypeBLL()
        { }


        #region 业务操作
        /// <summary>
        /// 增加
        /// </summary>
        public override void Add(CustomBaseTypeModel model, ref IResultData result)
        {
            // SaveData gets the caller's result object, so any change it makes lands on that
            // object; the caller's reference itself stays the same.
            DAL.SaveData(model, result);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public override void Delete(CustomBaseTypeModel model, ref IResultData result)
        {
            // Unlike Add, this replaces the caller's object with the one the DAL returns.
            result = DAL.Delete(model);
        }
        #endregion
    }
}
