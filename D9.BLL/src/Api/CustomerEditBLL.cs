/*
 * Routes an edited CustomerRegisterModel to CustomerEditDAL.Edit inside a CreateDbHelper callback
 * and returns the DAL's outcome by ref. Constructing the class with a connection string sets the
 * inherited ConnectionString first.
 */
using System.Web;
using StructureMap;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;
using D9.DAL.BaseInfo;
using D9.Interface.Model;
using D9.DAL;
using D9.Common;
using D9.Model.Api;
using D9.DAL.Api;

namespace D9.BLL.Api
{
    /// <summary>
    /// 绑定库存交互
    /// </summary>
    [AutoCreateDAL]
    public class CustomerEditBLL : BLLParent<CustomerEditDAL, CustomerRegisterModel>
    {

        public CustomerEditBLL()
        {

        }


        public CustomerEditBLL(string connstring)
        {
            ConnectionString = connstring;
        }

        /// <summary>
        /// 编辑创建账套接口
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public void Edit(CustomerRegisterModel model, ref IResultData result)
        {
            // Resolved up front so that the ref parameter still receives a container instance if
            // the callback does not assign dalresult.
            IResultData dalresult = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                dalresult = DAL.Edit(model);

            });
            result = dalresult;
        }

       

    }
}
