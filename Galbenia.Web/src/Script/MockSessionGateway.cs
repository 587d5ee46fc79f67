/*
 * An in-memory ISessionGateway backed by a Hashtable; Abandon clears every entry.
 */
using System.Collections;

namespace Galbenia.Web.Script {
	public class MockSessionGateway : ISessionGateway {
		//properties
		public object this[string name] {
			get { return this.hashtable[name]; }
			set { this.hashtable[name] = value; }
		}

		//interface
		public void Abandon() {
			this.hashtable.Clear();
		}

		//fields
		private Hashtable hashtable = new Hashtable();
	}
}
