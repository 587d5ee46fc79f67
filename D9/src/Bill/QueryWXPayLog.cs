/*
 * Puts the WXPayLog rows from the page parameters into the page Context as the grid's data source
 * and sets the grid height from the row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using D9.BLL;
using Galbenia.Task;


namespace D9.Bill
{
    [NeedLogin]
    public class QueryWXPayLog : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            System.Collections.IList gridData = (System.Collections.IList)pageParams["WXPayLog"];
            Context["gridDataSource"] = gridData;

            // Fewer than 4 rows get a fixed height of 110; from 4 rows on it is 36 per row, so 4
            // rows give 144.
            if (gridData.Count < 4)
            {
                Context["gridHeight"] = 110;
            }
            else
            {
                Context["gridHeight"] = gridData.Count * 36;
            }
        }
    }
}
