using System;
using System.Collections.Generic;
using D9.Interface.Model;

namespace D9.Model.Bill
{
    /// <summary>
    /// 单据基类
    /// </summary>
    public class BillModel<Tdetail> : IModel where Tdetail : BillDetail
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNo = 0;
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode = string.Empty;
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType = 0;
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate = DateTime.Now;
        /// <summary>
        /// 摘要
        /// </summary>
        public string Description = string.Empty;
        /// <summary>
        /// 备注
        /// </summary>
        public string Summary = string.Empty;
        /// <summary>
        /// 製单者姓名
        /// </summary>
        public string Creator = "";
        /// <summary>
        /// 製单者企业ID
        /// </summary>
        public int CreatorID = 0;
        /// <summary>
        /// 製单者门店名称
        /// </summary>
        public string ElyName = string.Empty;
        /// <summary>
        /// 门店Id
        /// </summary>
        public int ElyID = 0;
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DeptID = 0;
        /// <summary>
        /// 是否是草稿
        /// </summary>
        public int IsDraft = 1;
        /// <summary>
        /// 单据审核状态(0不可操作,1 可用审核,可修改,可删除,2已提交审核,2可弃审,0不可改不可删)
        /// </summary>
        public int AuditStatus = 2;
        /// <summary>
        /// 往来账户代码
        /// </summary>
        public string BTypeCode = string.Empty;
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ElyCode = string.Empty;
        /// <summary>
        /// 仓库编号
        /// </summary>
        public string WhsNO = string.Empty;
        /// <summary>
        /// 部门编号
        /// </summary>
        public string DeptCode = string.Empty;
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<Tdetail> Details = new System.Collections.Generic.List<Tdetail>();
        #region 头表扩展
        /// <summary>
        /// 是否离线单据
        /// </summary>
        public bool DataNullOrEmpty = false;
        /// <summary>
        /// Defaults to false. All numeric custom fields on this class default to -9999 rather than
        /// 0, and text and date custom fields default to null. IsDraft starts at 1 and AuditStatus
        /// at 2, so a newly built bill begins as a draft in the submitted-for-approval state.
        /// Details starts empty and non-null. BillDate is set from the clock when the object is
        /// constructed, not when it is saved.
        /// </summary>
        public bool IsNewBill = false;
        /// <summary>
        /// 是否手工成本价
        /// </summary>
        public bool HandCostPrice = false;
        /// <summary>
        /// 是否大健康接单
        /// </summary>
        public int IsOS = 0;
        /// <summary>
        /// 是否进行单据审核
        /// </summary>
        public int ConfirmAuditStt = 0;
        /// <summary>
        /// 接单对应的服务器数据库名称
        /// </summary>
        public string OSDBName = string.Empty;
        /// <summary>
        /// 只用作前台传递会员卡ID,不存储到数据库
        /// </summary>
        public int VipCardID = 0;
        //应收款信息
        /// <summary>
        /// 单据认定前往来金额
        /// </summary>
        public decimal BeforeArTotal = 0;
        /// <summary>
        /// 单据认定前往来金额
        /// </summary>
        public decimal BeforeApTotal = 0;
        #region 备用自定义字段
        /// <summary>
        /// 数值型备用自定义字段1
        /// </summary>
        public decimal IndexNumberDefined1 = -9999;
        /// <summary>
        /// 数值型备用自定义字段2
        /// </summary>
        public decimal IndexNumberDefined2 = -9999;
        /// <summary>
        /// 数值型备用自定义字段3
        /// </summary>
        public decimal IndexNumberDefined3 = -9999;
        /// <summary>
        /// 数值型备用自定义字段4
        /// </summary>
        public decimal IndexNumberDefined4 = -9999;
        /// <summary>
        /// 数值型备用自定义字段5
        /// </summary>
        public decimal IndexNumberDefined5 = -9999;
        /// <summary>
        /// 数值型备用自定义字段6
        /// </summary>
        public decimal IndexNumberDefined6 = -9999;
        /// <summary>
        /// 数值型备用自定义字段7
        /// </summary>
        public decimal IndexNumberDefined7 = -9999;
        /// <summary>
        /// 数值型备用自定义字段8
        /// </summary>
        public decimal IndexNumberDefined8 = -9999;
        /// <summary>
        /// 数值型备用自定义字段9
        /// </summary>
        public decimal IndexNumberDefined9 = -9999;
        /// <summary>
        /// 数值型备用自定义字段10
        /// </summary>
        public decimal IndexNumberDefined10 = -9999;
        /// <summary>
        /// 文本型备用自定义字段1
        /// </summary>
        public string IndexTaxtDefined1;
        /// <summary>
        /// 文本型备用自定义字段2
        /// </summary>
        public string IndexTaxtDefined2;
        /// <summary>
        /// 文本型备用自定义字段3
        /// </summary>
        public string IndexTaxtDefined3;
        /// <summary>
        /// 文本型备用自定义字段4
        /// </summary>
        public string IndexTaxtDefined4;
        /// <summary>
        /// 文本型备用自定义字段5
        /// </summary>
        public string IndexTaxtDefined5;
        /// <summary>
        /// 文本型备用自定义字段6
        /// </summary>
        public string IndexTaxtDefined6;
        /// <summary>
        /// 文本型备用自定义字段7
        /// </summary>
        public string IndexTaxtDefined7;
        /// <summary>
        /// 文本型备用自定义字段8
        /// </summary>
        public string IndexTaxtDefined8;
        /// <summary>
        /// 文本型备用自定义字段9
        /// </summary>
        public string IndexTaxtDefined9;
        /// <summary>
        /// 文本型备用自定义字段10
        /// </summary>
        public string IndexTaxtDefined10;
        /// <summary>
        /// 文本型备用自定义字段11
        /// </summary>
        public string IndexTaxtDefined11;
        /// <summary>
        /// 文本型备用自定义字段12
        /// </summary>
        public string IndexTaxtDefined12;
        /// <summary>
        /// 文本型备用自定义字段13
        /// </summary>
        public string IndexTaxtDefined13;
        /// <summary>
        /// 文本型备用自定义字段14
        /// </summary>
        public string IndexTaxtDefined14;
        /// <summary>
        /// 文本型备用自定义字段15
        /// </summary>
        public string IndexTaxtDefined15;
        /// <summary>
        /// 日期型备用自定义字段1
        /// </summary>
        public string IndexDateDefined1;
        /// <summary>
        /// 日期型备用自定义字段2
        /// </summary>
        public string IndexDateDefined2;
        /// <summary>
        /// 日期型备用自定义字段3
        /// </summary>
        public string IndexDateDefined3;

        #endregion
        #endregion
    }
}
