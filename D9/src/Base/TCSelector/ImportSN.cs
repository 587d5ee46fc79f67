/*
 * Imports serial numbers from an uploaded text file in two calls. GetSerialTempData checks the
 * file, decodes it as GB2312 and keeps the text in session. SplitSerial then splits that stored
 * text by the separator the user chose. If the upload step has not run, SplitSerial works on an
 * empty string and returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;
using System.Data;
using D9.DAL;
using System.Web;
using D9.Common;
using D9.Interface.Model;
using System.IO;

namespace D9.Base.TCSelector
{
    [global::Galbenia.Web.Script.NeedLogin]
    public class ImportSN : global::Galbenia.Web.Script.Page
    {
        private const string SerialSessionKey = "ImportSN.SerialStr";

        /// <summary>
        /// The text is kept in session so it survives between the upload request and the split
        /// request; a missing value reads as an empty string.
        /// </summary>
        private string serialStr
        {
            get
            {
                object value = HttpContext.Current.Session[SerialSessionKey];
                return value as string ?? string.Empty;
            }
            set
            {
                HttpContext.Current.Session[SerialSessionKey] = value;
            }
        }

        /// <summary>
        /// 上传文件信息数据
        /// </summary>
        [Serializable]
        public class FileInfo
        {
            [NotEmpty()]
            public HttpPostedFile SerialFile;//获取上传的sn码文本文档
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["Separator"] = GetSeparator();
        }

        private List<string> GetSeparator()
        {
            // The option text itself is sent back as the sign: 回车 means line breaks, and each of
            // the other options is used as its own separator character.
            return new List<string> { "回车", "，", "；" };
        }


        [WebMethodAttribute()]
        public IResultData GetSerialTempData(FileInfo fileInfo)
        {
            IResultData resultData = new ResultData();
            HttpPostedFile httpFile = fileInfo.SerialFile;
            if (httpFile.ContentLength == 0)
            {
                resultData.IsSuccess = false;
                resultData.CustomData = "读取文件失败，文件【" + httpFile.FileName + "】不存在或没有内容";
                return resultData;
            }
            //后台判断文件大小
            int maxFileSize = 2097152;//允许读取的文件最大值，单位为字节
            if (httpFile.ContentLength > maxFileSize)
            {
                resultData.IsSuccess = false;
                resultData.CustomData = "读取文件失败，文件【" + httpFile.FileName + "】大小不能超过最大限制2M";
                return resultData;
            }
            // Uppercasing the extension lets .txt, .Txt and .TXT all pass.
            if (Path.GetExtension(httpFile.FileName).ToUpper() != ".TXT")
            {
                resultData.IsSuccess = false;
                resultData.CustomData = "读取文件失败，请确认导入的文件后缀为TXT";
                return resultData;
            }
            int strByteSize = 0;
            byte[] fileByte;
            using (Stream fileStream = httpFile.InputStream)
            {
                strByteSize = (int)fileStream.Length;
                fileByte = new byte[strByteSize];
                fileStream.Read(fileByte, 0, strByteSize);
            }
            // The stored text replaces any earlier upload in this session.
            serialStr = Encoding.GetEncoding("gb2312").GetString(fileByte);
            resultData.IsSuccess = true;
            resultData.CustomData = "读取文件成功";
            return resultData;
        }


        [WebMethodAttribute()]
        public string[] SplitSerial(string sign)
        {
            string[] ret = null;
            if (sign == "回车")
            {
                // RemoveEmptyEntries drops blank lines, so "A\r\n\r\nB" gives A and B.
                ret = serialStr.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                // The stripped text is kept local, so the stored upload stays intact for later splits.
                string stripped = serialStr.Replace("\r\n", "");
                // Example: sign "；" on "A；B\r\nC" strips the line break first, giving "A；BC", and
                // splits it into A and BC.
                ret = stripped.Split(new char[] { StringToChar(sign) }, StringSplitOptions.RemoveEmptyEntries);
            }
            return ret;
        }
        /// <summary>
        /// Returns the first character of str, or '，' when str is empty.
        /// </summary>
        private char StringToChar(string str)
        {
            char Char = '，';
            foreach (char chr_ in str)
            {
                Char = chr_;
                break;
            }
            return Char;
        }


    }
}
