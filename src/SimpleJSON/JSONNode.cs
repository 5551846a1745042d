using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A node of a parsed JSON tree. Scalars are kept as their text (JSONData), so AsInt and AsFloat
    /// parse that text. Reading a missing key gives a placeholder that equals null and converts to a
    /// null string; its AsArray / AsObject attaches a new container to the parent under that key.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return null; }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        /// <summary>0 when the text is not an integer.</summary>
        public int AsInt
        {
            get
            {
                int result;
                int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
                return result;
            }
        }

        /// <summary>0 when the text is not a number.</summary>
        public float AsFloat
        {
            get
            {
                float result;
                float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                return result;
            }
        }

        public virtual void Add(JSONNode aItem)
        {
            Add(string.Empty, aItem);
        }

        /// <summary>Arrays ignore the key.</summary>
        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal abstract void Write(StringBuilder aSb);

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        /// <summary>A missing-key placeholder equals null, as the key is not there.</summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null && a is JSONLazyCreator)
            {
                return true;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        internal static void WriteString(StringBuilder aSb, string aText)
        {
            if (aText == null)
            {
                aSb.Append("null");
                return;
            }
            aSb.Append('"');
            foreach (char c in aText)
            {
                if (c == '"' || c == '\\')
                {
                    aSb.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    aSb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    aSb.Append(c);
                }
            }
            aSb.Append('"');
        }

        /// <summary>
        /// Parses a JSON text. Numbers, true and false keep their text; a bare null reads as a null
        /// string. An empty or blank text gives null; malformed text throws FormatException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            int pos = 0;
            JSONNode result = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            if (pos < aJSON.Length)
            {
                throw new FormatException("JSON: unexpected text at " + pos);
            }
            return result;
        }

        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        /// <summary>Skips blanks; if the next char is c, steps over it and returns true.</summary>
        private static bool Next(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos < s.Length && s[pos] == c)
            {
                pos++;
                return true;
            }
            return false;
        }

        private static void Expect(string s, ref int pos, char c)
        {
            if (!Next(s, ref pos, c))
            {
                throw new FormatException("JSON: expected '" + c + "' at " + pos);
            }
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            if (Next(s, ref pos, '{'))
            {
                JSONClass obj = new JSONClass();
                if (Next(s, ref pos, '}'))
                {
                    return obj;
                }
                do
                {
                    Expect(s, ref pos, '"');
                    string key = ParseString(s, ref pos);
                    Expect(s, ref pos, ':');
                    obj.Add(key, ParseValue(s, ref pos));
                }
                while (Next(s, ref pos, ','));
                Expect(s, ref pos, '}');
                return obj;
            }
            if (Next(s, ref pos, '['))
            {
                JSONArray arr = new JSONArray();
                if (Next(s, ref pos, ']'))
                {
                    return arr;
                }
                do
                {
                    arr.Add(ParseValue(s, ref pos));
                }
                while (Next(s, ref pos, ','));
                Expect(s, ref pos, ']');
                return arr;
            }
            if (Next(s, ref pos, '"'))
            {
                return new JSONData(ParseString(s, ref pos));
            }
            int start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '-' || s[pos] == '+' || s[pos] == '.'))
            {
                pos++;
            }
            if (pos == start)
            {
                throw new FormatException("JSON: unexpected text at " + pos);
            }
            string token = s.Substring(start, pos - start);
            return new JSONData(token == "null" ? null : token);
        }

        /// <summary>Reads a string body; the opening quote is already consumed.</summary>
        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            while (pos < s.Length && s[pos] != '"')
            {
                char c = s[pos++];
                if (c == '\\' && pos < s.Length)
                {
                    c = s[pos++];
                    int k = "nrtbf".IndexOf(c);
                    if (k >= 0)
                    {
                        c = "\n\r\t\b\f"[k];
                    }
                    else if (c == 'u')
                    {
                        c = (char)int.Parse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier);
                        pos += 4;
                    }
                }
                sb.Append(c);
            }
            if (pos >= s.Length)
            {
                throw new FormatException("JSON: unterminated string");
            }
            pos++;
            return sb.ToString();
        }
    }

    /// <summary>
    /// Stands for a key (or index) that is not there. Reading through it gives more placeholders;
    /// AsArray, AsObject, Add and assigning a key create the container and attach it to the parent.
    /// </summary>
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode mParent;
        private string mKey;
        private JSONNode mCreated;

        public JSONLazyCreator(JSONNode aParent, string aKey)
        {
            mParent = aParent;
            mKey = aKey;
        }

        private T Attach<T>(T aNode) where T : JSONNode
        {
            if (mCreated == null)
            {
                mCreated = aNode;
                mParent.Add(mKey, aNode);
            }
            return mCreated as T;
        }

        public override JSONArray AsArray
        {
            get { return Attach(new JSONArray()); }
        }

        public override JSONClass AsObject
        {
            get { return Attach(new JSONClass()); }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { AsObject[aKey] = value; }
        }

        public override void Add(JSONNode aItem)
        {
            AsArray.Add(aItem);
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            AsObject.Add(aKey, aItem);
        }

        internal override void Write(StringBuilder aSb)
        {
        }
    }
}
