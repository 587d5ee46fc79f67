/*
 * Page class limited to the base Page initialization; it defines no Context data, fields or web
 * methods.
 */
using Galbenia.Web.Script;
using System.Web.Script.Serialization;

using D9.BLL;
using D9.Common;
using Galbenia.Web;

using D9.Model;  //使用申明
using D9.BLL.Report;
using D9.BLL.Login;
using D9.Model.Bill;
using D9.Model.BaseInfo;
using StructureMap;
using D9.Interface.BLL;
using D9.Model.Bill.Accounts;
using System.Web.UI.WebControls;
using D9.BLL.Bill;
using D9.BLL.BaseInfo;
using D9.BLL.Bill.Accounts;
using D9.Interface.Model;

namespace D9.Bill
{
    public class GridPaste :Page
    {


        public override void Initialize()
        {
            base.Initialize();
        }


    }

}
