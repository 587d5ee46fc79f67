/*
 * Redirects to the login page and ends the response once the install marker file exists; otherwise
 * the page renders normally.
 */
using Galbenia.Web.Script;
using System.Web.Configuration;
using System;
using System.IO;

namespace D9.install
{
    public class NoAccount : Page
    {
        /// <summary>
        /// 页面加载时触发
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if (this.GetIsInstall())
            {
                this.Redirect("~/Login.gspx");
                this.End();
                return;
            }
        }

        /// <summary>
        /// 查询是否已安装成功
        /// </summary>
        /// <returns></returns>
        private bool GetIsInstall()
        {
            // The marker is Script\acs.dat under the application base directory, and its presence
            // alone counts as installed.
            return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Script\\acs.dat"));
        }

    }//class
}
