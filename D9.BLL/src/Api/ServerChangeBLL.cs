/*
 * Updates a CustomerRegisterModel through ServerChangeDAL. Update calls the DAL's UpdateData
 * inside the callback it passes to the inherited CreateDbHelper, then returns the DAL's result to
 * the caller through the ref parameter.
 */
using D9.Model.Api;
using D9.Model;
using D9.DAL.Api;
using D9.Interface.Model;
using StructureMap;

namespace D9.BLL.Api
{
    /// <summary>
    /// 修改连锁服务器BLL
    /// </summary>
    [AutoCreateDAL]
    public class ServerChangeBLL : BLLParent<ServerChangeDAL, CustomerRegisterModel>
    {
        #region 构造函数+ServerChangeBLL()
        public ServerChangeBLL() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connstring">连接参数</param>
        public ServerChangeBLL(string connstring) { this.ConnectionString = connstring; }
        #endregion
        #region 修改信息+Update(CustomerRegisterModel model, ref IResultData result)
        /// <summary>
        /// 修改信息平台
        /// </summary>
        /// <param name="model">信息</param>
        /// <param name="result">is success</param>
        public void Update(CustomerRegisterModel model, ref IResultData result)
        {
            // The container supplies a fallback result, so the ref parameter still gets a value
            // even if the callback below never assigns dalresult.
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db => {
                                         dalresult = DAL.UpdateData(model);               
                                     });
            result = dalresult;
        }
        #endregion        
    }
}
