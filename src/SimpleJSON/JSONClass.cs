/*
 * Holds a JSON object as a map from key to node. The parser fills it through Add, and readers use
 * the string indexer. Write emits each pair as an escaped key, a colon and the value's own Write
 * output.
 */
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A JSON object; keys keep the order they were added in.</summary>
    public class JSONClass : JSONNode
    {
        private Dictionary<string, JSONNode> mDict = new Dictionary<string, JSONNode>();

        /// <summary>A missing key reads as a placeholder (see JSONNode); setting replaces or adds.</summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (mDict.TryGetValue(aKey, out node))
                {
                    return node;
                }
                return new JSONLazyCreator(this, aKey);
            }
            set { mDict[aKey] = value; }
        }

        public override int Count
        {
            get { return mDict.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // Assigning instead of calling Dictionary.Add means a repeated key replaces the
            // earlier value rather than throwing, so parsing {"a":1,"a":2} keeps 2.
            mDict[aKey] = aItem;
        }

        internal override void Write(StringBuilder aSb)
        {
            aSb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in mDict)
            {
                if (!first)
                {
                    aSb.Append(',');
                }
                first = false;
                WriteString(aSb, pair.Key);
                aSb.Append(':');
                pair.Value.Write(aSb);
            }
            aSb.Append('}');
        }
    }
}
