using System;
using System.Globalization;

/// <summary>
/// A message from the host, sent as the text "what,arg1,arg2,extra": three integers, then extra as
/// the rest of the text (it may hold commas, e.g. JSON); the host writes it, Obtain reads it.
/// Missing parts read as 0 and an empty extra.
/// </summary>
public class Message
{
    public int what;
    public int arg1;
    public int arg2;
    public string extra;

    public static Message Obtain(string s)
    {
        string[] parts = s.Split(new char[] { ',' }, 4);
        Message message = new Message();
        message.what = ParseInt(parts, 0);
        message.arg1 = ParseInt(parts, 1);
        message.arg2 = ParseInt(parts, 2);
        message.extra = parts.Length > 3 ? parts[3] : string.Empty;
        return message;
    }

    private static int ParseInt(string[] parts, int index)
    {
        return parts.Length > index ? int.Parse(parts[index], CultureInfo.InvariantCulture) : 0;
    }
}
