/*
 * Builds page descriptions as hash objects. Each page has a url and caption, plus params and
 * pageTimeout only when they are given. PageGroupList.AddGroup creates and appends a group, then
 * returns it for filling.
 */
namespace Galbenia.Web.Script
{
    using System.Collections.Generic;

    public sealed class PageGroup : HashObjectList
    {
        public void AddPage(string url, string caption)
        {
            // The shorter overloads chain down to the full one with null params and a timeout of
            // 0, so neither optional key is written.
            AddPage(url, caption, null);
        }

        public void AddPage(string url, string caption, HashObject pageParams)
        {
            AddPage(url, caption, pageParams, 0);
        }

        public void AddPage(string url, string caption, HashObject pageParams, int pageTimeout)
        {
            HashObject page = new HashObject();
            page["url"] = url;
            page["caption"] = caption;

            if (pageParams != null)
            {
                page["params"] = pageParams;
            }

            // A timeout of zero or less leaves the pageTimeout key out entirely.
            if (pageTimeout > 0)
            {
                page["pageTimeout"] = pageTimeout;
            }

            Add(page);
        }
    }

    public sealed class PageGroupList : List<PageGroup>
    {
        public PageGroup AddGroup()
        {
            PageGroup group = new PageGroup();
            Add(group);
            return group;
        }
    }
}
