using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SoltaVel.CodeClass.PhoneClass;
using SqlServerStub;

namespace D9.Tests.SoltaVel
{
    /// <summary>
    /// Calls the phone API as its controller does and keeps what it sent to the SQL Server stand-in.
    /// </summary>
    public sealed class PhoneApiRun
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
            CommandLog.Clear();
            var response = PhoneApiManger.PhoneApiHelper(phoneClass, method, JToken.Parse(json));
            return new PhoneApiRun
            {
                Response = JObject.Parse(response.Content.ReadAsStringAsync().Result),
                Commands = CommandLog.Commands.Select(c => new Sent { ConnectionString = c.ConnectionString, CommandText = c.CommandText, Parameters = c.Parameters.ToList() }).ToList()
            };
        }
    }
}
