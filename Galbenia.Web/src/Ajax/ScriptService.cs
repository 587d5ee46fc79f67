/*
 * Two unrelated pieces. The first is a small holder that pairs a reflected method parameter with
 * its position. The second is a music player control that hands its settings to a client-side
 * script object. It registers its script resource and pushes the enabled, autoPlay, source, player
 * file and debug values, plus play and finish handlers, as script properties. It then renders an
 * empty span and marks itself invisible in its end step.
 */
using System;
using System.Reflection;
using System.Web;


namespace Galbenia.Web.Ajax
{
    internal class WebServiceParameterData
    {
        /// <summary>
        /// The parameter and position given by the caller; both are fixed at construction and only
        /// read afterwards.
        /// </summary>
        private ParameterInfo _param;
        private int _index;

        internal WebServiceParameterData(ParameterInfo param, int index)
        {
            _param = param;
            _index = index;
        }

        internal ParameterInfo ParameterInfo
        {
            get { return _param; }
        }

        internal int Index
        {
            get { return _index; }
        }

    }
}

namespace Galbenia.Web.Script.Content
{
    public class MusicPlayer : ContentControl
    {
        private string url;

        private string src;

        
        private bool enabled = true;
        private bool autoPlay = true;
        private bool debugMode = false;

        protected override String GetScriptTypeName()
        {
            return "MusicPlayer";
        }

        protected override void InitScript()
        {
            base.InitScript();
            Page.RegisterGalbeniaScriptResourceInclude("UI/Music/soundManager2.js");

            // The third argument equals each field's initial value, the same pattern ListView uses
            // for its item sizes.
            AddScriptProperty("enabled", enabled, true);
            AddScriptProperty("autoPlay", autoPlay, true);
            // Url wins when set: a non-empty Url is resolved through GetWebResourceUrl and Src is
            // ignored. With Url null or empty, Src is sent as given, so Url unset and Src "a.mp3"
            // sends "a.mp3".
            AddScriptProperty("src",
                String.IsNullOrEmpty(url) ? src : context.PageInfo.GetWebResourceUrl(url));
            AddScriptProperty("playerUrl",
                context.PageInfo.GetGalbeniaWebResourceUrl("UI/Music/soundManager2.swf"));
            AddScriptProperty("debugMode", debugMode, false);

            AddScriptEvent("play", _onPlay);
            AddScriptEvent("finish", _onFinish);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);

            writer.WriteBeginSpan();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            // Visible is cleared before the base EndRender runs, so that step already sees the
            // control as not visible; the span is closed afterwards.
            this.Visible = false;
            base.EndRender(writer);
            writer.WriteEndTag();
        }

        #region Properties

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool DebugMode
        {
            get { return debugMode; }
            set { debugMode = value; }
        }
        public bool AutoPlay
        {
            get { return autoPlay; }
            set { autoPlay = value; }
        }

        public String Url
        {
            get { return url; }
            set { url = value; }
        }

        public String Src
        {
            get { return src; }
            set { src = value; }
        }

        private string _onFinish;

        public string OnFinish
        {
            get { return _onFinish; }
            set { _onFinish = value; }
        }

        private string _onPlay;

        public string OnPlay
        {
            get { return _onPlay; }
            set { _onPlay = value; }
        }
        #endregion

    }



}
