using System.Text;

namespace SimpleJSON
{
    /// <summary>A scalar value, kept as text (null for a JSON null). Written as a JSON string.</summary>
    public class JSONData : JSONNode
    {
        private string mData;

        public JSONData(string aData)
        {
            mData = aData;
        }

        public override string Value
        {
            get { return mData; }
        }

        internal override void Write(StringBuilder aSb)
        {
            WriteString(aSb, mData);
        }
    }
}
