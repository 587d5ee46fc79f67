/*
 * Renders two upload controls and hands their upload settings to client-side script objects.
 * FileUpload wraps its child content in a multipart POST form whose target is a hidden iframe
 * named after the control, so the form's response loads into that frame. It also passes the script
 * the path of the configured web method. MultiFileUpload renders a one-cell table holding a Flash
 * movie, configured through an ampersand-joined parameter string. It passes the same upload path,
 * its size and count limits, and its event handlers to the script.
 */
using System;
using System.Text;
using System.Web.UI;

namespace Galbenia.Web.Script.UI
{
    [ChildType(new Type[] { }, TypeName = "Control")]
    public class FileUpload : WebControl
    {
        private string webMethod;

        private int timeout;

        protected override  string GetScriptTypeName()
        {
 	        return "FileUpload";
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            // Writes method, enctype and target right after opening the form. target names the
            // iframe that EndRender writes after closing the form.
            base.BeginRender(writer);
            writer.WriteBeginForm();
            writer.WriteAttribute("method", "post");
            writer.WriteAttribute("enctype", "multipart/form-data");
            writer.WriteAttribute("target", TargetID);
        }
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // The order matters: child content first, then a hidden _dataField input, then the end
            // of the form, then a hidden iframe. The iframe's id and name both equal TargetID, so
            // the form's target resolves to it.
            InvokeBody(writer);

            writer.WriteBeginInput();
            writer.WriteTypeAttribute("hidden");
            writer.WriteNameAttribute("_dataField");
            writer.WriteEndTag();

            writer.WriteEndTag();
            writer.WriteBeginIFrame();
            string targetId = TargetID;
            writer.WriteIdAttribute(targetId);
            writer.WriteNameAttribute(targetId);
            writer.WriteStyleAttribute("display:none");
            writer.WriteEndTag();
        }
        protected override void InitScript()
        {
            base.InitScript();
            // A missing WebMethod throws MissingAttributeException while the script is built. The
            // path is resolved through PageInfo only at this point.
            if (string.IsNullOrEmpty(webMethod))
                throw new MissingAttributeException("webMethod");

            AddScriptProperty("webMethodPath", context.PageInfo.GetWebMethodPath(webMethod));
            AddScriptProperty("timeout", timeout, 0);

        }

        // ClientID plus "_frame", e.g. "up1_frame" for ClientID "up1". The form's target and the
        // iframe's id and name all use it.
        private string TargetID
        {
            get
            {
                return ClientID + "_frame";
            }
        }

        public string WebMethod
        {
            get
            {
                return webMethod;
            }
            set
            {
                webMethod = value;
            }
        }
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }
        }
    }
    [ChildType(new Type[] { }, TypeName="Control")]
    public class MultiFileUpload : WebControl
    {
        private string webMethod;
        private string webMethodPath;
        // maxSize defaults to 10 and _maxFileCount to -1, and both go into the Flash parameters
        // and script unchanged.
        private  double maxSize=10;
        private  int _maxFileCount=-1;
        private  string _buttonText="上传文件";
        private string onDelete;
        private string onCompleted;
        private string onFinished;
        private string onStartPost;
        private string onBeforeSelect;
        private bool allowDelete = true;
        private bool _allowShowPopup = true;
        private string typeFilter;

        protected override string GetScriptTypeName()
        {
            return "MultiFileUpload";
        }

        protected override  void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginTable();
            writer.WriteClassAttribute( "MultiFileUpload Button");
            writer.WriteTableAttribute();
            writer.WriteBeginTBody();
            writer.WriteBeginTr();
            writer.WriteBeginTd();

        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);

            string swfSrc = context.PageInfo.GetGalbeniaWebResourceUrl("UI/Flash/multiFileUpload.swf");
            StringBuilder sb=new StringBuilder();
            // Builds key=value pairs joined by &. With defaults the string reads
            // url=...&buttonText=...&maxSize=10&typeFilter=&maxFileCount=-1. A null value formats
            // as empty text.
            sb.AppendFormat("url={0}",webMethodPath);
            sb.AppendFormat("&buttonText={0}",_buttonText);
            sb.AppendFormat("&maxSize={0}",maxSize);
            sb.AppendFormat("&typeFilter={0}", typeFilter);
            sb.AppendFormat("&maxFileCount={0}",_maxFileCount);
            // Width and Height of 0 or less fall back to 68 by 21.
            Html.Flash f = new Galbenia.Web.Html.Flash(Width>0 ? Width : 68, Height>0 ? Height : 21, swfSrc, sb.ToString());
            f.ID = ClientID + "_flash";
            f.VMode = "transparent";
            f.Render(writer);

            // Four end tags close the td, tr, tbody and table opened in BeginRender, in reverse
            // order.
            writer.WriteEndTag();
            writer.WriteEndTag();
            writer.WriteEndTag();
            writer.WriteEndTag();
        }
        protected override void InitScript()
        {
            base.InitScript();
            
            AddScriptProperty("maxSize",maxSize);
            AddScriptProperty("webMethodPath",webMethodPath);
            AddScriptProperty("allowDelete", allowDelete);
            AddScriptProperty("allowShowPopup", AllowShowPopup,true);
            AddScriptProperty("buttonText", _buttonText);
            AddScriptEvent("finished", onFinished);
            AddScriptEvent("completed", onCompleted);
            AddScriptEvent("startPost", onStartPost);
            AddScriptEvent("deleted", onDelete);
            AddScriptEvent("beforeSelect", onBeforeSelect);

        }

        public bool AllowDelete
        {
            get
            {
                return allowDelete;
            }
            set
            {
                allowDelete = value;
            }
        }

        public string WebMethod
        {
            get
            {
                return webMethod;
            }
            set
            {
                webMethod = value;
                // The upload path is computed when WebMethod is assigned, using context.PageInfo
                // at that moment, and gets ?MultiFileUpload=1 appended. InitScript and EndRender
                // only read the stored path, so if WebMethod is never set, webMethodPath stays
                // null.
                webMethodPath=context.PageInfo.GetWebMethodPath(webMethod)+"?MultiFileUpload=1";
            }
        }

        public string OnDelete
        {
            get
            {
                return onDelete;
            }
            set
            {
                onDelete = value;
            }
        }
        public string OnBeforeSelect
        {
            get
            {
                return onBeforeSelect;
            }
            set
            {
                onBeforeSelect = value;
            }
        }

        public string OnStartPost
        {
            get
            {
                return onStartPost;
            }
            set
            {
                onStartPost = value;
            }
        }
        public string OnCompleted
        {
            get
            {
                return onCompleted;
            }
            set
            {
                onCompleted = value;
            }
        }
        public string OnFinished
        {
            get
            {
                return onFinished;
            }
            set
            {
                onFinished = value;
            }
        }

        public double MaxSize
        {
            get
            {
                return maxSize;
            }
            set
            {
                maxSize = value;
            }
        }
        public int MaxFileCount
        {
            get
            {
                return _maxFileCount;
            }
            set
            {
                _maxFileCount = value;
            }
        }
        public string TypeFilter
        {
            get
            {
                return typeFilter;
            }
            set
            {
                typeFilter = value;
            }
        }

        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
            }
        }
        public bool AllowShowPopup
        {
            get
            {
                return _allowShowPopup;
            }
            set
            {
                _allowShowPopup = value;
            }
        }
        // Width and Height store the raw value in Style, with no minimum or adjustment.
        public int Width
        {
            get
            {
                return this.Style.Width;
            }
            set
            {
                this.Style.Width = value;
            }
        }
        public int Height
        {
            get
            {
                return this.Style.Height;
            }
            set
            {
                this.Style.Height = value;
            }
        }
    }
}
