/*
 * Turns a selection of goods rows into purchase orders or purchase bills, one per distinct
 * supplier. ProductionPchBill collects each row's DefaultBtypeID and builds a header per supplier
 * with a freshly generated bill code. It saves each header through SavePchOrdBill or SavePchBill,
 * each of which runs the matching DAL call in its own CreateDbHelper scope on the shared dal
 * field. Any exception ends the process with a failed result carrying its message.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Report.Buy;
using D9.Interface.Model;
using D9.Model.Bill;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace D9.BLL.Report.Buy
{
  public   class BuyPchBillBLL : BLLParent<BuyPchBillDAL,Interface.Model.IModel>
    {
        BuyPchBillDAL dal = new BuyPchBillDAL();

        Bill.BillParentBLL blls = new Bill.BillParentBLL();
        /// <summary>
        /// Always reports the purchase order type, whatever billType is used in ProductionPchBill.
        /// </summary>
        public BillType GetBillType()
        {
            return BillType.BuyOrderBill;

        }


        public IResultData ProductionPchBill(IList item,IList itemsDetails, int whsID, int elyID, int deptID, int billType, int radioPrice, int radioUnit)
        {
            IResultData result = new ResultData();
            try
            {
                //找出不同供应商的分类
                List<int> btypeList = new List<int>();
                // An empty selection saves nothing and still reports success.
                if (item.Count > 0)
                {
                    foreach (IHashObject row in item)
                    {
                      // A missing or non-numeric supplier id throws here, and the catch below
                      // turns that into a failed result.
                      int btypeID= Convert.ToInt32(row["DefaultBtypeID"].ToString());
                        btypeList.Add(btypeID);
                    }
                   
                    // The loop stops at the first failed bill and returns its result; otherwise
                    // the last bill's result is returned.
                    foreach (int btypeID in  btypeList.Distinct()) 
                    {
                        
                          // The loop runs once per distinct supplier, so rows for suppliers 4, 4
                          // and 9 produce two bills. New objects on each pass keep one bill's
                          // header from leaking into the next.
                          IHashObject condiction = new HashObject();
                          IHashObject param = new HashObject();
                        // billType 0 selects the purchase order and any other value selects the
                        // purchase bill. The same choice sets the code prefix and the save method
                        // below.
                        BillType bt =  billType == 0 ? BillType.BuyOrderBill : BillType.BuyBill;
                     condiction["BillType"] = billType==0?(int)BillType.BuyOrderBill:(int)BillType.BuyBill;
                           condiction["BillDate"] = DateTime.Now;
                            condiction["Type"] =2;
                          
                            // The code is the bill type's description text followed by what
                            // GetBillCode returns for that type, the current date and Type 2.
                            param.Add("BillCode", D9.Model.EnumDescription.GetFieldText(bt) + blls.GetBillCode(condiction));
                            param.Add("BTypeID", btypeID);  //供应商
                            param.Add("Creator", SessionManager.UserID);
                            param.Add("WhsID", whsID);
                            param.Add("ElyID", elyID);
                            param.Add("DeptID", deptID);

                            // The same itemsDetails list goes into every supplier's bill; only the
                            // header differs.
                            if (billType==0)  //采购订单
                            {
                                result = SavePchOrdBill(param,itemsDetails, radioPrice, radioUnit);
                            }
                            else //采购单
                            {
                                result = SavePchBill(param, itemsDetails, radioPrice, radioUnit);
                            }
                            if (!result.IsSuccess)
                            {
                                break;
                            }

                    }

                }
                else
                {
                    result.IsSuccess = true;
                }
               
            }
            catch (Exception e)
            {
                result.CustomData = e.Message;
                result.IsSuccess = false;
            }
            return result;
        }


        /// <summary>
        /// 采购订单
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IResultData SavePchOrdBill(IHashObject param ,IList itemsDetails, int radioPrice, int radioUnit)
        {
            IResultData result = new ResultData();
            CreateDbHelper(delegate(Task db)
            {
                this.dal.Db = db;
                result = dal.SavePchOrdBill(param, itemsDetails, radioPrice, radioUnit);
            });
            return result;
        }

        /// <summary>
        /// 采购单
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IResultData SavePchBill(IHashObject param,IList itemsDetails, int radioPrice, int radioUnit)
        {
            IResultData result = new ResultData();
            CreateDbHelper(delegate(Task db)
            {
                this.dal.Db = db;
                result =dal.SavePchBill(param ,itemsDetails, radioPrice, radioUnit);
            });
            return result;
        }


       
    }
}
