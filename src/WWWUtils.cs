/*
 * Extracts the numeric HTTP status from a WWW response's STATUS header; -1 means the header is
 * missing.
 */
using System;
using UnityEngine;

public class WWWUtils
{
    public const int RESPONSE_CODE_SUCCESS = 200;

    private const string KEY_STATUS_CODE = "STATUS";

    public static int GetResponseCode(WWW www)
    {
        int statusCode = -1;
        string status;
        if (www.responseHeaders != null && www.responseHeaders.TryGetValue(KEY_STATUS_CODE, out status) && status != null)
        {
            // For "HTTP/1.1 200 OK" or "HTTP/2 200" the second token gives 200. Fewer than two
            // tokens keep -1, and a non-numeric token gives 0 because TryParse resets its out value.
            var statusList = status.Split(new char[] { ' ' });
            if (statusList.Length < 2 || !int.TryParse(statusList[1], out statusCode))
            {
                Debug.Log(www.url + "\nresponse status invalid -> " + status);
            }
        }
        return statusCode;
    }
}
