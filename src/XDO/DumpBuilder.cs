/*
 * Builds a text dump with one line per written item. A builder created from a parent appends to
 * the parent's StringBuilder, so nested containers land in the same text at their own indent.
 */
using System.Text;

namespace Fennec.Client.XDO {
    public class DumpBuilder {
        private StringBuilder sb;
        private int indent = 0;
        private string identstr = null;

        public DumpBuilder() {
            sb = new StringBuilder(128);
        }

        public DumpBuilder(DumpBuilder parent) {
            sb = parent.sb;
        }

        public int Indent {
            get { return indent; }
            set {
                indent = value;
                identstr = null;
            }
        }

        public void Write(string type, string key, string value) {
            if (sb.Length > 0) {
                sb.Append("\n");
            }
            // The indent string is built once and cached until Indent changes; with Indent 4 every
            // line starts with four spaces.
            if (identstr == null) {
                StringBuilder b = new StringBuilder(indent);
                for (int i = 0; i < indent; i++) {
                    b.Append(" ");
                }
                identstr = b.ToString();
            }
            sb.Append(identstr)
                .Append("(").Append(type).Append(") ")
                .Append(key).Append(" ").Append(value);
        }

        public void Write(string str) {
            sb.Append(str);
        }

        public string GetDump() {
            return sb.ToString();
        }
    }
}
