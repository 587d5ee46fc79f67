/*
 * Drives the API entrance in process: each test builds a form signed under a shared secret, hands
 * it to ApiManger.Execute, parses the JSON answer and checks what the command log recorded. The
 * constructor repeats the registrations made at application start (ModelRegistry, then ApiConfig)
 * before each test. One test changes a field after signing and expects a sign error with no
 * command run; the other binds an account and checks where and how the insert was sent.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using D9.Api;
using D9.ApiUtils;
using D9.ApiUtils.Model;
using D9.Model;
using Newtonsoft.Json.Linq;
using SqlServerStub;
using StructureMap;
using Xunit;

namespace D9.Tests.Web
{
    public class ApiEntranceTests
    {
        /// <summary>
        /// Goes into the form as appsecret and is also the key passed to CreateSign.
        /// </summary>
        private const string Secret = "S3cret";

        public ApiEntranceTests()
        {
            // Application_Start registers the API methods, and the scan of "D9.Model" brings ModelRegistry.
            ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
            ApiConfig.RegisterConfig();
        }

        /// <summary>
        /// A platform request: the form fields with the secret, signed as the platform signs them.
        /// </summary>
        private static NameValueCollection SignedForm(string method, params string[] fields)
        {
            NameValueCollection form = new NameValueCollection
            {
                { "method", method },
                { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "appsecret", Secret },
                { "v", "1.0" }
            };
            // Fields come as flat name/value pairs, so ("appkey", "K1") sets form["appkey"] =
            // "K1"; the count must be even, or fields[i + 1] runs past the end.
            for (int i = 0; i < fields.Length; i += 2)
            {
                // The indexer replaces an existing key instead of adding a second value, so a
                // field passed here overrides a default of the same name.
                form[fields[i]] = fields[i + 1];
            }
            // The sign is computed last, over every other field, so any field changed afterwards
            // no longer matches it.
            form["sign"] = ApiHelper.CreateSign(new ApiNameValueCollection(form), Secret, true);
            return form;
        }

        [Fact]
        public void RequestWithAForgedSignIsRefusedBeforeTheDatabase()
        {
            NameValueCollection form = SignedForm("d9.customer.delete", "appkey", "K1", "companyname", "ACME");
            // Alters a signed field after signing, so the sign still covers the old value.
            form["companyname"] = "OTHER";
            // Cleared after the form is built, so only commands run by Execute are counted.
            CommandLog.Clear();

            JObject answer = JObject.Parse(new ApiManger().Execute(form));

            Assert.Equal((int)ApiResultCode.SignError, (int)answer["code"]);
            Assert.Empty(CommandLog.Commands);
        }

        [Fact]
        public void BindingAnAccountRegistersTheCustomerInTheMasterDatabaseWithItsValuesAsParameters()
        {
            // The apostrophe in the company name would show up if the value were written into the
            // SQL text; the checks below expect it only as a parameter.
            NameValueCollection form = SignedForm("d9.customer.bindzt", "appkey", "K1", "companyname", "ACME O'Neil",
                "id", "12", "dbname", "ZT_0012", "serverid", "3", "ztname", "acme", "appid", "A1", "area", "", "comment", "",
                "contacts", "Lee", "tel", "", "creatdate", "2026-01-01", "expiringdate", "2027-01-01", "usernum", "5", "authorkey", "AK");
            CommandLog.Clear();

            JObject answer = JObject.Parse(new ApiManger().Execute(form));

            RecordedCommand insert = CommandLog.Commands.Single(c => c.CommandText.Contains("insert into Customer"));
            // The customer row goes to the master database, not the account database.
            Assert.Contains("Initial Catalog=D9Master", insert.ConnectionString);
            Assert.DoesNotContain("ACME", insert.CommandText);
            Assert.Contains("@CompanyName=ACME O'Neil", insert.Parameters.Select(p => p.Key + "=" + p.Value));
            Assert.Contains("@CustomerKey=K1", insert.Parameters.Select(p => p.Key + "=" + p.Value));
            Assert.Contains("@DBName=ZT_0012", insert.Parameters.Select(p => p.Key + "=" + p.Value));
            // The stand-in changes no rows, so the binding is reported as failed.
            Assert.Equal(-1, (int)answer["code"]);
        }
    }
}
