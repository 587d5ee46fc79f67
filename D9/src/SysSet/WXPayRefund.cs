/*
 * Refunds the whole WeChat Pay amount collected on a bill. It first checks that the session
 * profile has WeChat Pay settings, then reads the bill's WeChat total through BillParentBLL, and
 * stops early if either check fails. Otherwise it builds the request, calls WxPayApi.Refund and
 * reads the reply codes. Every outcome is returned as an IResultData with a message; none of these
 * checks throws.
 */
using System;
using D9.BLL;
using D9.BLL.Bill;
using D9.Interface.Model;
using Galbenia.Web.Script;
using WeiXinGraspSdk;

namespace D9.SysSet
{
    /// <summary>
    /// 微信支付退款：按单据的微信收款合计向微信支付申请退款
    /// </summary>
    public class WXPayRefund
    {
        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="billType">收款单据的类型</param>
        /// <param name="billNo">收款单据的单号</param>
        /// <param name="retBillCode">退款单据的编号（商户退款单号）</param>
        /// <param name="sellBillCode">引用的销售单编号（商户订单号），没有时为空</param>
        public IResultData Refund(int billType, int billNo, string retBillCode, string sellBillCode)
        {
            IResultData result = new ResultData();
            string profile = SessionManager.GetProfile();
            WxPayConfig config = WxPayConfigSettings.getValue(profile);
            if (config == null)
            {
                result.IsSuccess = false;
                result.CustomData = "未开通微信支付退款，操作不能继续";
                return result;
            }

            IHashObject wxTotal = new BillParentBLL().GetWXTotal(billType, billNo);
            // A missing row, or a missing Total, gives 0. Zero is treated the same as having no
            // successful collection.
            decimal total = wxTotal == null ? 0 : wxTotal.GetValue<decimal>("Total", 0);
            if (total <= 0)
            {
                result.IsSuccess = false;
                result.CustomData = "单据没有成功的微信收款，不能退款";
                return result;
            }

            WxPayData data = new WxPayData();
            data.SetValue("sub_mch_id", config.Sub_MCHID);
            // The original order number is the referenced sale bill's code when one is given;
            // otherwise the refund bill's own code is used.
            data.SetValue("out_trade_no", string.IsNullOrEmpty(sellBillCode) ? retBillCode : sellBillCode);
            data.SetValue("out_refund_no", retBillCode);
            // 微信支付的金额以分为单位
            int fee = (int)Math.Round(total * 100, MidpointRounding.AwayFromZero);
            data.SetValue("total_fee", fee);
            data.SetValue("refund_fee", fee);
            WxPayData answer = WxPayApi.Refund(data, profile, 6);

            // Both codes must be SUCCESS. return_code reports whether the call itself went
            // through, and result_code reports whether the refund was accepted.
            if ("SUCCESS" != Convert.ToString(answer.GetValue("return_code"))
                || "SUCCESS" != Convert.ToString(answer.GetValue("result_code")))
            {
                result.IsSuccess = false;
                // err_code_des is preferred; return_msg is used only when err_code_des is null.
                result.CustomData = "微信退款失败：" + Convert.ToString(answer.GetValue("err_code_des") ?? answer.GetValue("return_msg"));
                return result;
            }
            result.IsSuccess = true;
            result.CustomData = "微信退款成功";
            return result;
        }
    }
}
