/*
 * Renderable control contract exposing its client ID, visibility, access key, Location and label
 * settings such as hint, style and a label click handler.
 */
using System;

namespace Galbenia.Web.Script.UI {
    public interface IWebControl {
        void RenderTag(HtmlTextWriter writer);
        bool ShowLabel { get; }
        String ClientID { get; }
        char AccessKey { get; }
        bool Visible { get; set; }

        Location Location { get; }
        String OnLabelClick { get; }
        String LabelHint { get; }
        String LabelStyle { get; }
	}
}
