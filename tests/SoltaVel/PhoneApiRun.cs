using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SoltaVel.CodeClass.PhoneClass;
using SqlServerStub;

namespace D9.Tests.SoltaVel
{
    /// <summary>
    /// Calls the phone API in an application domain of its own, configured like the site's
    /// Web.config: once another test has loaded System.Web, Mono no longer reads this test
    /// assembly's config file, so the settings would depend on the order of the tests.
    /// </summary>
    public sealed class PhoneApiRun : MarshalByRefObject
    {
        public JObject Response { get; private set; }
        public List<Sent> Commands { get; private set; }

        public sealed class Sent
        {
            public string ConnectionString { get; set; }
            public string CommandText { get; set; }
            public List<KeyValuePair<string, object>> Parameters { get; set; }

            public object this[string name]
            {
                get { return Parameters.Single(p => p.Key.TrimStart('@') == name.TrimStart('@')).Value; }
            }
        }

        public static PhoneApiRun Call(string phoneClass, string method, string json)
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoltaVel.Tests.config")
            };
            AppDomain domain = AppDomain.CreateDomain("SoltaVel tests", null, setup);
            try
            {
                var remote = (PhoneApiRun)domain.CreateInstanceAndUnwrap(typeof(PhoneApiRun).Assembly.FullName, typeof(PhoneApiRun).FullName);
                string result = remote.Run(phoneClass, method, json);
                var run = JsonConvert.DeserializeAnonymousType(result, new { Response = "", Commands = new List<Sent>() });
                return new PhoneApiRun { Response = JObject.Parse(run.Response), Commands = run.Commands };
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public string Run(string phoneClass, string method, string json)
        {
            CommandLog.Clear();
            var response = PhoneApiManger.PhoneApiHelper(phoneClass, method, JToken.Parse(json));
            return JsonConvert.SerializeObject(new
            {
                Response = response.Content.ReadAsStringAsync().Result,
                Commands = CommandLog.Commands.Select(c => new Sent { ConnectionString = c.ConnectionString, CommandText = c.CommandText, Parameters = c.Parameters.ToList() })
            });
        }
    }
}
