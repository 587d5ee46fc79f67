/*
 * A `Text` variant that sets the memo flag on construction and exposes whether whitespace is kept.
 */
namespace Galbenia.Web.Script.Content {
    public class Memo : Text {
        public Memo() {
            this.isMemo = true;
        }

        public bool KeepWhiteSpace {
            get { return this.keepWhiteSpace; }
            set { this.keepWhiteSpace = value; }
        }
    }
}
