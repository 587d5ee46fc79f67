/*
 * Saves a ServerRegisterModel through ServerRegisterDAL. Add calls the DAL's SaveData inside the
 * callback it passes to the inherited CreateDbHelper, and returns that result through the ref
 * parameter in the same way as the customer update path.
 */
using D9.Model.Api;
using D9.DAL.Api;
using D9.Interface.Model;
using StructureMap;

namespace D9.BLL.Api
{
    /// <summary>
    /// 修改连锁服务器BLL
    /// </summary>
    [AutoCreateDAL]
    public class ServerRegisterBLL : BLLParent<ServerRegisterDAL, ServerRegisterModel>
    {
        #region 构造函数+ServerRegisterBLL()
        public ServerRegisterBLL() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connstring">连接参数</param>
        public ServerRegisterBLL(string connstring) { this.ConnectionString = connstring; }
        #endregion
        #region 保存数据+Add(ServerRegisterModel model)
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="model">Model</param>
        public void Add(ServerRegisterModel model, ref IResultData result)
        {
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db => {
                                         dalresult = DAL.SaveData(model);               
                                     });
            // This runs after CreateDbHelper returns, so the caller gets the SaveData result, or
            // the container-built default if the callback did not set it.
            result = dalresult;
        }
        #endregion       
    }
}
