/*
 * An ISessionGateway that forwards indexer reads, indexer writes and Abandon to the wrapped
 * HttpSessionState.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace Galbenia.Web.Script {
	[Serializable]
	public class SessionGateway : ISessionGateway {
		//fields
		[NonSerialized]
		private HttpSessionState session;

		//constructors
		public SessionGateway(HttpSessionState session) {
			this.session = session;
		}

		//properties
		public object this[string name] {
			get { return session[name]; }
			set { session[name] = value; }
		}

		//interface
		public void Abandon() {
			session.Abandon();
		}
	}
}
