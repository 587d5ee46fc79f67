/*
 * Edits the remark of one account set: Initialize passes the AId and current remark to the page,
 * and updateDogInf writes the new text through DogManagerBLL.
 */
using Galbenia.Web.Ajax;
using D9.BLL.Master;
using D9.Model.D9Master;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using D9.Model;

namespace D9.Master
{
    /// <summary>
    ///修改账套备注信息 
    /// </summary>
    public class ModifyRemark : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject data = (HashObject)pageParams;
            this.Context["aid"] = data.GetValue<string>("AId", "0");
            this.Context["remark"] = data.GetValue<string>("remark", "");
        }

        /// <summary>
        /// 修改账套备注
        /// </summary>
        /// <param name="accountnameaid">账套ID</param>
        /// <param name="remark">备注</param>
        /// <returns></returns>
        [WebMethod]
        public int updateDogInf(string accountnameaid, string remark)
        {
             new DogManagerBLL().updateaAccountRemark(accountnameaid, remark);

            // Returns 1 whatever the update did; only an exception from the BLL reaches the client
            // as a failure.
            return 1;
        }

    }
}
