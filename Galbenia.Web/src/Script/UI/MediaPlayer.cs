/*
 * Renders a sound player as a div, optionally with a hidden auto-starting embed, and passes the
 * file URL to a script object when client script is needed. Url is required at render time.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 提示播放器
    /// </summary>
    public class MediaPlayer : WebControlEx
    {
        private string url;

        protected override string GetScriptTypeName()
        {
            return NeedClientScript ? "MediaPlayer" : null;
        }

        public override string ClientID
        {
            get
            {
                // There is no client ID when there is no script object.
                return NeedClientScript ? base.ClientID : null;
            }
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            // A null or empty Url stops rendering with MissingAttributeException.
            if (String.IsNullOrEmpty(url))
                throw new MissingAttributeException("Url");

            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            if (autoPlay)
            {
                // A zero-size embed plays once, without looping, from the resolved web resource
                // URL.
                writer.WriteBeginTag("embed");
                writer.WriteAttribute("autostart", true);
                writer.WriteAttribute("loop", false);
                writer.WriteWidthAttribute("0");
                writer.WriteHeightAttribute("0");
                writer.WriteSrcAttribute(context.PageInfo.GetWebResourceUrl(url));
                writer.WriteEndTag();
            }
            // Closes the div opened in BeginRender.
            writer.WriteEndTag();
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("url", url);
        }

        /// <summary>
        /// 声音文件URL
        /// </summary>
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
            }
        }

        /// <summary>
        /// 指定是否自动播放
        /// </summary>
        public bool AutoPlay
        {
            get
            {
                return autoPlay;
            }
            set
            {
                autoPlay = value;
            }
        }

        /// <summary>
        /// Playback starts automatically unless it is turned off.
        /// </summary>
        private bool autoPlay = true;
    }
}
