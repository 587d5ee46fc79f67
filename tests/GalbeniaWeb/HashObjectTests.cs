/*
 * Checks how HashObject reads values: keys match regardless of case, text is converted to the
 * requested type, missing, DBNull or blank values give the default, and bad text raises an
 * InvalidCastException naming the key. It also covers JavaScriptSerializer reading nested JSON
 * into HashObjects and lists, and writing JSON with < and > escaped.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Xunit;

namespace D9.Tests.GalbeniaWeb
{
    public class HashObjectTests
    {
        [Fact]
        public void GetValue_ConvertsTextFromTheClientToTheAskedType()
        {
            IHashObject data = new HashObject();
            data["Count"] = "12";
            data["Audited"] = "1";
            data["BillDate"] = "2024-03-05";
            data["Filter"] = "Range";

            Assert.Equal(12, data.GetValue<int>("count"));
            // The text "1" reads as true.
            Assert.True(data.GetValue<bool>("AUDITED"));
            Assert.Equal(new DateTime(2024, 3, 5), data.GetValue<DateTime>("billdate"));
            Assert.Equal(DataFilterType.Range, data.GetValue<DataFilterType>("filter"));
            // A nullable target converts to its underlying type, here decimal.
            Assert.Equal(12m, data.GetValue<decimal?>("Count"));
        }

        [Fact]
        public void GetValue_GivesTheDefaultForAMissingNullOrBlankValue()
        {
            IHashObject data = new HashObject();
            data["Blank"] = "";
            data["Null"] = DBNull.Value;

            Assert.Null(data["NoSuchKey"]);
            Assert.Equal(9999, data.GetValue<int>("NoSuchKey", 9999));
            Assert.Equal(7, data.GetValue<int>("Blank", 7));
            Assert.Equal(7, data.GetValue<int>("Null", 7));
            // For a string target the blank value is kept rather than replaced by the default.
            Assert.Equal("", data.GetValue<string>("Blank", "x"));
        }

        [Fact]
        public void GetValue_NamesTheKeyWhenTheTextIsNoNumber()
        {
            IHashObject data = new HashObject();
            data["Qty"] = "abc";

            var ex = Assert.Throws<InvalidCastException>(() => data.GetValue<int>("Qty", 0));
            Assert.Contains("Qty", ex.Message);
        }

        [Fact]
        public void Deserialize_ReadsObjectsAsHashObjectsAndConvertsArraysToLists()
        {
            var serializer = JavaScriptSerializer.CreateInstance();
            IHashObject data = serializer.Deserialize<IHashObject>(
                "{\"BillNo\": 5, \"Details\": [{\"PtypeId\": \"P1\"}, {\"PtypeId\": \"P2\"}], \"Date\": \"\\/Date(0)\\/\"}");

            IHashObjectList details = data.GetValue<IHashObjectList>("details");
            Assert.Equal(2, details.Count);
            Assert.Equal("P2", details.Find("ptypeid", "P2")["PtypeId"]);
            Assert.Equal(5, data.GetValue<int>("BillNo"));
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), data.GetValue<DateTime>("Date").ToUniversalTime());
        }

        [Fact]
        public void SerializeInternal_WritesJsonThatCannotCloseAScriptBlock()
        {
            var data = new HashObject();
            data["Memo"] = "</script>\"";
            data["Qty"] = 1.5m;

            Assert.Equal("{\"Memo\":\"\\u003c/script\\u003e\\\"\",\"Qty\":1.5}", JavaScriptSerializer.SerializeInternal(data));
        }
    }
}
