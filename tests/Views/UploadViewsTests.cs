using System.Linq;
using System.Text;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The uploads of the views, sent as their scripts send them: a multipart form post to the page's
    /// web method with the file under the name of the model's member and the model's other values as
    /// the escaped JSON of the field _dataField; then what the method did with the file.
    /// </summary>
    public class UploadViewsTests
    {
        // A picture of one dot (GIF), whose bytes all lie below 0x80, so that it goes up as text.
        private const string Dot = "GIF89a\u0001\0\u0001\0\0\0\0,\0\0\0\0\u0001\0\u0001\0\0\u0002\u0002D\u0001\0;";


        /// <summary>The browser's form post: the values (JSON) as _dataField, when given, and the file.</summary>
        private static Answer Upload(SignedInSite site, string path, string json, string field, string fileName, string contentType, string content)
        {
            const string boundary = "----D9UploadBoundary";
            var body = new StringBuilder();
            if (json != null)
            {
                body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"_dataField\"\r\n\r\n" + Escape(json) + "\r\n");
            }
            body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\"" + fileName + "\"\r\n"
                + "Content-Type: " + contentType + "\r\n\r\n" + content + "\r\n--" + boundary + "--\r\n");
            return site.Send("POST", path, "multipart/form-data; boundary=" + boundary, body.ToString(), new string[0]);
        }

        // As the script's escape(): %XX below 256, %uXXXX above, letters, digits and @*_+-./ as they are.
        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (char c in text)
            {
                escaped.Append(c < 128 && (char.IsLetterOrDigit(c) || "@*_+-./".IndexOf(c) >= 0) ? c.ToString()
                    : c < 256 ? "%" + ((int)c).ToString("X2") : "%u" + ((int)c).ToString("X4"));
            }
            return escaped.ToString();
        }

        [Fact]
        public void AttachmentEdit_SaveData_InsertsTheFileWithItsRemarkAndBillTypeNotYetLinkedToTheBill()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = Upload(site, "/D9/D9.Base.AttachmentEdit.ajax/SaveData", "{\"Remark\":\"合同扫描件\",\"BillNo\":7,\"BillType\":201}",
                "file1", "note.txt", "text/plain", "first attachment line\n");

            Assert.Equal(200, answer.Status);
            Assert.DoesNotContain("ExceptionType", answer.Body);
            string insert = Assert.Single(site.TakeCommands(), c => c.Contains("INSERT INTO PD_Attachment"));
            Assert.Contains("AttachmentName=note.txt, AttachmentSize=0, AttachmentUser=1", insert);
            // The bill's number is linked when the bill is saved; till then the attachment is one of BillNo 0.
            Assert.Contains("AttachmentRemark=合同扫描件, BillNo=0, BillType=201, AttachmentData=System.Byte[], AttachmentType=text/plain", insert);
        }

        [Fact]
        public void ImportSN_SplitSerial_AtLineBreaksAfterASplitAtCommas_GivesOneSerialPerLine()
        {
            SignedInSite site = SignedInSite.SignedIn();
            Upload(site, "/D9/D9.Base.TCSelector.ImportSN.ajax/GetSerialTempData", null, "SerialFile", "sn.txt", "text/plain", "SN-1\r\nSN-2\r\n");

            Answer commas = site.Call("/D9/D9.Base.TCSelector.ImportSN.ajax/SplitSerial", "{\"sign\":\"，\"}");
            Answer lines = site.Call("/D9/D9.Base.TCSelector.ImportSN.ajax/SplitSerial", "{\"sign\":\"回车\"}");

            Assert.Equal("[\"SN-1SN-2\"]", commas.Body.Trim());
            Assert.Equal("[\"SN-1\",\"SN-2\"]", lines.Body.Trim());
        }

        [Fact]
        public void PtypeEdit_SaveData_PutsThePictureIntoItsSlotOfTheDraftThatTheGoodsAreSavedWith()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = Upload(site, "/D9/D9.Base.PtypeEdit.ajax/SaveData", "{\"id\":2}", "imageFile2", "dot.gif", "image/gif", Dot);

            Assert.Equal("\"\"", answer.Body);
            Assert.Equal(Dot, site.Get("/Attachment/UpDateImage.gspx?type=N&id=2").Body);
            site.Call("/D9/D9.Base.PtypeEdit.ajax/Save",
                "{\"obj\":{\"GoodsID\":\"\",\"GoodsTypeID\":\"1\",\"Type\":\"New\",\"GoodsNo\":\"P02\",\"GoodsName\":\"帽子\",\"CostMethod\":\"1\",\"DateType\":\"1\","
                + "\"PriceList\":[{\"UnitID\":1,\"Unit\":\"顶\",\"Convfactor\":1,\"BarCode\":\"\",\"Price1\":20}],\"WhsList\":[],\"BtypeList\":[]}}");
            string save = Assert.Single(site.TakeCommands(), c => c.StartsWith("UP_BD_SaveGoods | "));
            Assert.Contains("Pic1=, Pic2=System.Byte[], Pic3=,", save);
        }

        [Fact]
        public void ModifyProduct_SaveData_KeepsTheLogoThatTheProductInfoIsSavedWith()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = Upload(site, "/D9/D9.Master.ModifyProduct.ajax/SaveData", null, "LogoFile", "logo.gif", "image/gif", Dot);

            Assert.Equal("\"\"", answer.Body);
            site.Call("/D9/D9.Master.ModifyProduct.ajax/doSaveProductInfo",
                "{\"data\":{\"SystemTitle\":\"管家婆 D9\",\"LogoText\":\"\",\"AId\":1,\"UserCode\":\"000001\"},\"serverid\":0,\"dbname\":\"D9Data\"}");
            string save = Assert.Single(site.TakeCommands(), c => c.StartsWith("UP_SS_SaveAcProductInfo | "));
            Assert.Contains("LogoImg=System.Byte[]", save);
            site.Call("/D9/D9.Master.ModifyProduct.ajax/ClearModel", "{}");
        }
    }
}
