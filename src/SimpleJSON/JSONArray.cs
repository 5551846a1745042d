/*
 * Holds a JSON array as a list of child nodes. The parser and missing-index placeholders append to
 * it through Add, and readers use the int indexer. Write puts the children between brackets, each
 * through its own Write.
 */
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private List<JSONNode> mList = new List<JSONNode>();

        /// <summary>An index out of range reads as a placeholder that appends when filled.</summary>
        public JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= mList.Count)
                {
                    // The placeholder has a null key, so filling it goes to this array's Add,
                    // which ignores the key and appends. For example, filling index 5 of a 2-item
                    // list stores the item at index 2.
                    return new JSONLazyCreator(this, null);
                }
                return mList[aIndex];
            }
        }

        public override int Count
        {
            get { return mList.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            mList.Add(aItem);
        }

        /// <summary>Removes the item at aIndex and returns it; out of range gives null.</summary>
        public JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= mList.Count)
            {
                return null;
            }
            JSONNode item = mList[aIndex];
            mList.RemoveAt(aIndex);
            return item;
        }

        internal override void Write(StringBuilder aSb)
        {
            aSb.Append('[');
            for (int i = 0; i < mList.Count; i++)
            {
                if (i > 0)
                {
                    aSb.Append(',');
                }
                mList[i].Write(aSb);
            }
            aSb.Append(']');
        }
    }
}
