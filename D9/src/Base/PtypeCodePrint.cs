/*
 * Serves a goods barcode printing page. Initialize publishes the price-column permissions and the
 * display names of custom price columns into Context. PtypeInfo returns the goods rows to print.
 * It joins goods, their unit prices and their type in one SQL statement and keeps only units that
 * have a barcode.
 */
using System.Linq;
using System.Web;
using System.Data;
using StructureMap;
using Galbenia.Web;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Common;
using D9.Model;
using D9.Interface;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.Bill;
using D9.BLL.Login;
using D9.DAL.Bill;

namespace D9.Base
{
    [NeedLogin, Pluggable("PtypeCodePrint")]
    public class PtypeCodePrint : BasePageParent
    {
        BillParentBLL bll = new BillParentBLL();
        public override void Initialize()
        {
            base.Initialize();
            IniPriceColumn();
        }

        protected override int GetMenuId()
        {
            return 2524;
        }

        /// <summary>
        /// goodsIDs is a comma-separated id list. UnitID 0 returns every barcoded unit of those
        /// goods; any other value returns only that unit.
        /// </summary>
        [WebMethod]
        public IHashObjectList PtypeInfo(string goodsIDs, int UnitID = 0)
        {

            // The Task is disposed when the using block ends, after Select has returned its rows.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // For UnitID 1, ConvfactorShow is just 1 followed by the unit. Other units add the
                // factor and the base unit: unit box with Convfactor 12.0000 and base unit pcs
                // gives 1box=12pcs, because the FLOAT conversion drops the trailing zeros.
                string sql = string.Format(@"SELECT CASE WHEN UnitID = 1 THEN '1'+Unit ELSE '1'+ Unit +'='+CONVERT(VARCHAR,CONVERT(FLOAT,Convfactor))+(SELECT Unit FROM BD_Goods_Price D WHERE A.GoodsID = D.GoodsID AND UnitID = 1 ) 
                    END AS ConvfactorShow ,A.GoodsID,GoodsNo,C.TypeName,GoodsName,GoodsAbbName,Spell,Spec,Model,Place,KG,Brand,Unit,
                    Unit UnitName, Convfactor, BarCode, Price1,Price2,Price3,Price4,Price5,Price6,Price7,Price8,Price9,Price10,Price11,Price12,Price13,Price14,Price15,Price16,Price17,
                    Price18,Price19,Price20
                    FROM dbo.BD_Goods A INNER JOIN dbo.BD_Goods_Price B ON A.GoodsID = B.GoodsID INNER JOIN dbo.BD_Goods_Type C ON A.GoodsTypeID = C.GoodsTypeID
                    WHERE B.BarCode IS NOT NULL AND B.BarCode <> ''
                    AND (UnitID = @UnitID OR @UnitID = 0)
                    AND  A.GoodsID IN(SELECT a FROM dbo.UF_OT_Split(@goodsIDs, ','))");
                // Both values are bound as parameters. The id list is split inside SQL by
                // dbo.UF_OT_Split on ',' and matched against its column a.
                task.AddParameter("@goodsIDs", goodsIDs);
                task.AddParameter("@UnitID", UnitID);
                return task.Select(sql);
            }
        }

        /// <summary>
        /// 处理价格列显示相关
        /// </summary>
        private void IniPriceColumn()
        {
            // 价格栏位权限
            IHashObject limit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID
                                , 1131010
                                , 1131110
                                , 1131210
                                , 1131310
                                , 1131410);

            // Each V key holds the GetAllowLimit result for one price permission taken from the
            // batch fetched above.
            Context["V1131010"] = GetAllowLimit(limit, 1131010);
            Context["V1131110"] = GetAllowLimit(limit, 1131110);
            Context["V1131210"] = GetAllowLimit(limit, 1131210);
            Context["V1131310"] = GetAllowLimit(limit, 1131310);
            Context["V1131410"] = GetAllowLimit(limit, 1131410);

            GetDIYPriceLimit();

            //添加自定义价格列
            D9.BLL.BaseInfo.ProductInfo bll = new D9.BLL.BaseInfo.ProductInfo();
            DataTable dt = bll.GetPriceInfo();
            foreach (DataRow dr in dt.Rows)
            {
                // Each configured price gets a Context key built from its id. For example, PriceID
                // 3 gives PriceName3, holding that row's DisplayName.
                string key = "PriceName" + dr["PriceID"].ToString();
                Context[key] = dr["DisplayName"].ToString();
            }
        }

    }
}
