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
        public IList<RecordedCommand> Commands { get; private set; }

        public static PhoneApiRun Call(string phoneClass, string method, string json)
        {
            CommandLog.Clear();
            var response = PhoneApiManger.PhoneApiHelper(phoneClass, method, JToken.Parse(json));
            return new PhoneApiRun
            {
                Response = JObject.Parse(response.Content.ReadAsStringAsync().Result),
                Commands = CommandLog.Commands
            };
        }
    }
}
