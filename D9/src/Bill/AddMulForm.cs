/*
 * Page class whose only behaviour is the base Page initialization; it adds no Context data or web
 * methods of its own.
 */
using Galbenia.Web.Script;
using System.Web.Script.Serialization;

using D9.BLL;
using D9.Model;  //使用申明
using D9.BLL.Report;
using D9.BLL.Login;
using D9.Model.Bill;
using D9.Model.Bill.Accounts;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo;
using D9.BLL.Bill;
using D9.Common;
using StructureMap;
using D9.Interface.BLL;
using System.Web.UI.WebControls;

namespace D9.Bill
{
    public class AddMulForm : Page
    {
        

        public override void Initialize()
        {
            base.Initialize();
            
        }
        
    }
}
