/*
 * Streams a stored product image back to the browser. The type query value picks the source. "N"
 * loads a picture held for a product still being created, through PtypeEdit.GetGraph with the id
 * query value. Any other value, including a missing type, loads the saved graph record by GraphID
 * and writes its Graph bytes. Both paths set the same content type, write the raw bytes and end
 * the response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Model;
using D9.BLL.BaseInfo;
using D9.Base;
using System.Data;

namespace D9.Attachment
{
    public class UpDateImage : BinaryContent
    {
        public override void Initialize()
        {
            base.Initialize();
            if (Request.QueryString["type"] == "N")
            {
                ShowNewImage();
            }
            else
            {
                ShowModifyImage();
            }
        }
        #region 展示图片
        /// <summary>
        /// 编辑商品货品时，展示图片
        /// </summary>
        private void ShowModifyImage()
        {
            // Convert.ToInt32 turns a missing GraphID into 0 and throws FormatException for
            // non-numeric text.
            int id = Convert.ToInt32(Request.QueryString["GraphID"]);
            ProductInfo productInfo = new ProductInfo();
            IHashObject graphItem = productInfo.GetGraph(id);
            byte[] array = graphItem.GetValue<byte[]>("Graph");

            Response.ContentType = "image/jpeg,gif";
            Response.OutputStream.Write(array, 0, array.Length);
            End();
        }
        /// <summary>
        /// 新增商品货品时，展示图片
        /// </summary>
        private void ShowNewImage()
        {
            string excelPath = Request.QueryString["id"];
            Response.ContentType = "image/jpeg,gif";
            byte[] imagebyte = PtypeEdit.GetGraph(Convert.ToInt32(excelPath));
            Response.OutputStream.Write(imagebyte, 0, imagebyte.Length);
            End();
        }

        #endregion
    }
}
