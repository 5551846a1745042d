/*
 * Turns an RRGGBB or RRGGBBAA hex string, without a leading #, into a Unity Color.
 */
using System.Globalization;
using UnityEngine;

public class StringUtils
{
    public static Color ParseStr2Color(string str)
    {
        uint r = System.UInt32.Parse(str.Substring(0, 2), NumberStyles.HexNumber);
        uint g = System.UInt32.Parse(str.Substring(2, 2), NumberStyles.HexNumber);
        uint b = System.UInt32.Parse(str.Substring(4, 2), NumberStyles.HexNumber);
        uint a = 255;
        // Only exactly eight characters read alpha; otherwise alpha stays opaque. For example,
        // FF8000 gives about (1, 0.502, 0, 1).
        if (str.Length == 8)
        {
            a = System.UInt32.Parse(str.Substring(6, 2), NumberStyles.HexNumber);
        }
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
    }
}
