/*
 * Holds a distributor's id, code and name, together with the ServerID it is linked to.
 */
namespace D9.Model.D9Master
{
     public  class DealerInfoModel
    {
         /// <summary>
         /// 分销商ID
         /// </summary>
         public int DealerID { get; set; }
         public string DealerCode { get; set; }
         public string DealerName { get; set; }
         public int ServerID { get; set; }
     }
}
