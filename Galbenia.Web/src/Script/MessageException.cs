/*
 * An Exception subtype that carries only a message and an optional inner exception, and is marked
 * serializable.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Galbenia.Web.Script
{
    [Serializable]
    public class MessageException : Exception
    {
        public MessageException(string message) : base(message)
        {
        }

        public MessageException(string message, Exception innerException) : base(message,innerException)
        {
        }
    }
}
