// Stand-in for the online dongle (licence) server: activation, update, unbinding, verification
// and the periodic sync all get the same answer, "dongle not found", with the server's date.
using System;
using System.Collections.Generic;

namespace LicenceServer
{
    public static class OnlineDogServer
    {
        /// <summary>The server's "dongle not found" code (GarveVio.WebDogMsg.WEB_DOG_NOTFOUND).</summary>
        public const int DogNotFound = 2048;

        /// <summary>
        /// Answers a request of the given kind ("activate", "update", "unbind", "verify", "sync")
        /// about the dongle named in request["dogNumber"]: DogErrorCode and RegisterStatus are
        /// always DogNotFound.
        /// </summary>
        public static Dictionary<string, object> Request(string kind, IDictionary<string, object> request)
        {
            object dogNumber;
            request.TryGetValue("dogNumber", out dogNumber);
            return new Dictionary<string, object>
            {
                { "kind", kind },
                { "dognumber", dogNumber ?? string.Empty },
                { "DogErrorCode", DogNotFound },
                { "RegisterStatus", DogNotFound },
                { "DogServerDate", DateTime.Now.ToString("yyyy-MM-dd") }
            };
        }
    }
}
