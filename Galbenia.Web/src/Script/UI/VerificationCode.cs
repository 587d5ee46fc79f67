/*
 * Renders a verification code image as an img tag. Its src points to VerificationCode.gspx under
 * the system UI root, with an ID made by hashing the page's path and an optional Len. The same URL
 * is also passed to client script as imageSrc. The code is kept in session state under a key built
 * from that ID: SetLastValue writes it, and LastValue reads it back for the current request's
 * path.
 */
using System;
using Galbenia.Expressions;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;
using System.Globalization;
using System.Web.SessionState;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 验证码输入控件的验证码图片
    /// </summary>
    public class VerificationCode : WebControl
    {
        /// <summary>
        /// Requested code length; values of zero or less leave Len out of the image URL.
        /// </summary>
        private int length;

        public static string LastValue
        {
            get
            {
                System.Web.HttpContext context = System.Web.HttpContext.Current;
                if (context == null || context.Request == null)
                {
                    // Reading LastValue outside a request with an HttpContext throws
                    // ArgumentException.
                    throw new ArgumentException("HttpContext.Current");
                }
                // The ID is hashed from Request.FilePath here, but from PageInfo.WebMethodBasePath
                // in ImageSrc. A stored value is found only when both paths give the same ID.
                string key = GetVerificationCodeSessionKey(GetVerificationCodeID(context.Request.FilePath));
                return (string)context.Session[key];
            }
        }

        internal static void SetLastValue(System.Web.SessionState.HttpSessionState session, string id, string value)
        {
            session[GetVerificationCodeSessionKey(id)] = value;
        }

        internal static string GetVerificationCodeSessionKey(string id)
        {
            // The session key is the fixed prefix followed by the ID, so each hashed path gets its
            // own slot.
            return "__VerificationCode_" + id;
        }

        private static string GetVerificationCodeID(string path)
        {
            // The path's string hash code in lowercase hexadecimal; equal paths give equal IDs
            // within one process.
            return path.GetHashCode().ToString("x", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 获取脚本控件类型名称
        /// </summary>
        /// <returns>脚本控件类型名称</returns>
        protected override string GetScriptTypeName()
        {
            return "VerificationCode";
        }

        /// <summary>
        /// 初始化脚本属性
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("imageSrc", ImageSrc);
        }

        /// <summary>
        /// 渲染控件开始标签
        /// </summary>
        /// <param name="writer">HtmlWriter</param>
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginImg();
            writer.WriteSrcAttribute(ImageSrc);
            writer.WriteTitleAttribute("点击图片 重新获得验证码");
        }

        private string ImageSrc
        {
            get
            {
                string parameter = "?ID=" + GetVerificationCodeID(context.PageInfo.WebMethodBasePath);
                // With Length 4 the parameter becomes "?ID=<hex>&Len=4"; with 0 it stays
                // "?ID=<hex>".
                if (length > 0)
                {
                    parameter = parameter + "&Len=" + length;
                }
                return PageTag.SysUIRootPath + "VerificationCode.gspx" + parameter;
            }
        }

        /// <summary>
        /// 渲染控件结束标签
        /// </summary>
        /// <param name="writer">HtmlWriter</param>
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndInlineTag();
        }

        /// <summary>
        /// 验证码长度
        /// </summary>
        public int Length
        {
            get { return length; }
            set { length = value; }
        }
    }
}
