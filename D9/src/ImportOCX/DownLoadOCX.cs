/*
 * Import tool download page; after base initialization it stores its caption in Context under
 * "Content".
 */
using D9.Common;
using D9.BLL;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;



namespace D9.ImportOCX
{
    public class DownLoadOCX : Page
    {
        public override void Initialize()
        {
            base.Initialize();
           
            Context["Content"] = "导入工具下载";

        }          

    }
}
