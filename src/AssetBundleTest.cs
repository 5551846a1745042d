using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class AssetBundleTest : MonoBehaviour
{
    void Start()
    {
        // The sample has three top-level modules: list_hot, list_new and list_all. The first two
        // each hold one entry in contents, and list_all holds three. Two of those are free entries
        // with a null versionName and no resourcetype or praises keys, and one is a paid entry
        // with all fields. This gives the parser both shapes, null fields such as cellsize and
        // zipdownurl, and escaped slashes inside URLs.
        string test = "{\"list_hot\":{\"moduleId\":100658,\"moduleName\":\"\",\"dataType\":2,\"layout\":2,\"pages\":1,"
                      + "\"pageid\":0,\"pagesize\":18,\"ptype\":25,\"showTitle\":0,\"childmodules\":[],\"contents\":["
                      + "{\"type\":3,\"banner\":\"\",\"bannerHref\":\"\",\"cellsize\":null,\"superscriptUrl\":\"http:\\/\\/files.example\\/soft\\/upload\\/2015092317\\/144300120369077146227.png\",\"contentInfo\":"
                      + "{\"color\":\"\",\"resourcetype\":4,\"praises\":13114,\"name\":\"background\",\"paytype\":4,\"price\":\"5\",\"mapid\":102107143,\"pkgname\":\"com.solitaire.1010023\",\"icon\":\"http:\\/\\/files.example\\/soft\\/repository\\/10\\/icon\\/4z98bmyT0A.png\","
                      + "\"preview\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/56\\/9121cda0c90ef841e3486c9dace29087.png\",\"images\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/25\\/e1f0e7b95a3947b1e931f95a279739b0.png\","
                      + "\"versionName\":\"1.6.2\",\"versionNumber\":44,\"score\":0,\"developer\":\"solitaire\",\"haslock\":0,\"stype\":1,\"category\":\"\",\"zipdownurl\":null,\"size\":\"189.7K\",\"downtype\":3,"
                      + "\"downurl\":\"http:\\/\\/files.example\\/soft\\/repository\\/app\\/10\\/zip\\/20170901\\/8kSYCcOd\",\"downloadcount\":0}}]},"
                      + "\"list_new\":{\"moduleId\":100659,\"moduleName\":\"\",\"dataType\":2,\"layout\":2,\"pages\":1,\"pageid\":0,\"pagesize\":18,\"ptype\":25,\"showTitle\":0,\"childmodules\":[],"
                      + "\"contents\":[{\"type\":3,\"banner\":\"\",\"bannerHref\":\"\",\"cellsize\":null,\"superscriptUrl\":\"http:\\/\\/files.example\\/soft\\/upload\\/2015092317\\/144300120369077146227.png\",\"contentInfo\":"
                      + "{\"color\":\"\",\"resourcetype\":4,\"praises\":13114,\"name\":\"background\",\"paytype\":4,\"price\":\"5\",\"mapid\":102107143,\"pkgname\":\"com.solitaire.1010023\",\"icon\":\"http:\\/\\/files.example\\/soft\\/repository\\/10\\/icon\\/4z98bmyT0A.png\","
                      + "\"preview\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/56\\/9121cda0c90ef841e3486c9dace29087.png\",\"images\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/25\\/e1f0e7b95a3947b1e931f95a279739b0.png\","
                      + "\"versionName\":\"1.6.2\",\"versionNumber\":44,\"score\":0,\"developer\":\"solitaire\",\"haslock\":0,\"stype\":1,\"category\":\"\",\"zipdownurl\":null,\"size\":\"189.7K\",\"downtype\":3,"
                      + "\"downurl\":\"http:\\/\\/files.example\\/soft\\/repository\\/app\\/10\\/zip\\/20170901\\/8kSYCcOd\",\"downloadcount\":0}}]},"
                      + "\"list_all\":{\"moduleId\":100660,\"moduleName\":\"\",\"dataType\":2,\"layout\":2,\"pages\":1,\"pageid\":0,\"pagesize\":18,\"ptype\":25,\"showTitle\":0,\"childmodules\":[],"
                      + "\"contents\":[{\"type\":3,\"banner\":\"\",\"bannerHref\":\"\",\"cellsize\":null,\"superscriptUrl\":\"http:\\/\\/files.example\\/soft\\/upload\\/2015092317\\/144300120369077146227.png\",\"contentInfo\":"
                      + "{\"color\":\"\",\"name\":\"solitaire_test1\",\"paytype\":-1,\"price\":\"Free\",\"mapid\":102107199,\"pkgname\":\"com.solitaire.1010025\",\"icon\":\"http:\\/\\/files.example\\/soft\\/repository\\/10\\/icon\\/56o3OeP7Dt.png\","
                      + "\"preview\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/28\\/614d3bd83db76efd5a926c825f2d5342.png\",\"images\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/27\\/5efeeb821944eac69109446bad9ba976.png\","
                      + "\"versionName\":null,\"versionNumber\":1,\"score\":5,\"developer\":\"solitaire\",\"haslock\":0,\"stype\":0,\"category\":\"\",\"zipdownurl\":null,\"size\":\"189.7K\",\"downtype\":3,"
                      + "\"downurl\":\"http:\\/\\/files.example\\/soft\\/repository\\/app\\/10\\/zip\\/20170905\\/17xRRy5N\",\"downloadcount\":0}},"
                      + "{\"type\":3,\"banner\":\"\",\"bannerHref\":\"\",\"cellsize\":null,\"superscriptUrl\":\"http:\\/\\/files.example\\/soft\\/upload\\/2015092317\\/144300120369077146227.png\",\"contentInfo\":"
                      + "{\"color\":\"\",\"resourcetype\":4,\"praises\":13114,\"name\":\"background\",\"paytype\":4,\"price\":\"5\",\"mapid\":102107143,\"pkgname\":\"com.solitaire.1010023\",\"icon\":\"http:\\/\\/files.example\\/soft\\/repository\\/10\\/icon\\/4z98bmyT0A.png\","
                      + "\"preview\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/56\\/9121cda0c90ef841e3486c9dace29087.png\",\"images\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/25\\/e1f0e7b95a3947b1e931f95a279739b0.png\","
                      + "\"versionName\":\"1.6.2\",\"versionNumber\":44,\"score\":0,\"developer\":\"solitaire\",\"haslock\":0,\"stype\":1,\"category\":\"\",\"zipdownurl\":null,\"size\":\"189.7K\",\"downtype\":3,"
                      + "\"downurl\":\"http:\\/\\/files.example\\/soft\\/repository\\/app\\/10\\/zip\\/20170901\\/8kSYCcOd\",\"downloadcount\":0}},"
                      + "{\"type\":3,\"banner\":\"\",\"bannerHref\":\"\",\"cellsize\":null,\"superscriptUrl\":\"http:\\/\\/files.example\\/soft\\/upload\\/2015092317\\/144300120369077146227.png\",\"contentInfo\":"
                      + "{\"color\":\"\",\"name\":\"solitaire_test1\",\"paytype\":-1,\"price\":\"Free\",\"mapid\":102107197,\"pkgname\":\"com.solitaire.1010024\",\"icon\":\"http:\\/\\/files.example\\/soft\\/repository\\/10\\/icon\\/S7028HFiTX.png\","
                      + "\"preview\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/7\\/615548b19e1bca1e08ecda9679fa2364.png\",\"images\":\"http:\\/\\/files.example\\/dynamic\\/resdown\\/neizhiCenter\\/other\\/55\\/18f3f6a69d17bdb157d414fdfdbfc1f3.png\","
                      + "\"versionName\":null,\"versionNumber\":48,\"score\":1,\"developer\":\"solitaire\",\"haslock\":0,\"stype\":0,\"category\":\"\",\"zipdownurl\":null,\"size\":\"189.7K\",\"downtype\":3,"
                      + "\"downurl\":\"http:\\/\\/files.example\\/soft\\/repository\\/app\\/10\\/zip\\/20170905\\/17xRRy5N\",\"downloadcount\":0}}]}}";

        // The parse runs synchronously inside Start, before the first frame update, and the log
        // that follows reads result.allList directly.
        ThemeBeanResult result = ThemeStoreParaser.GetThemeBeanResult(test);
        Debug.Log("result all list size = " + result.allList.Count);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Coroutine that yields until the request finishes. It takes the downloaded bundle, or on a
    /// request error logs the error and loads the file named test from StreamingAssets. Either way,
    /// bundle is assigned on both paths before the lookup below.
    /// </summary>
    IEnumerator GetAssetBundle()
    {
        // Path.Combine joins the server base with the bundle name test to form the request target.
        // GetAssetBundle attaches a handler that builds the bundle from the response.
        UnityWebRequest www = UnityWebRequest.GetAssetBundle(Path.Combine("http://203.0.113.24/", "test"));
        // Send() starts the request, and yielding its async operation suspends the coroutine until
        // a response or an error arrives.
        yield return www.Send();
        AssetBundle bundle;
        // When isError is set, the bundle comes from the StreamingAssets copy under the same name
        // instead of the network.
        if (www.isError)
        {
            Debug.Log(www.error);
            bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "test"));
        }
        else
        {
            // GetContent turns the finished download into the AssetBundle object.
            bundle = DownloadHandlerAssetBundle.GetContent(www);
        }

        // Looks up the asset named styles_fonts as a TextAsset. A missing bundle or asset gives
        // null, which the branch below logs as an error.
        TextAsset json = bundle == null ? null : bundle.LoadAsset<TextAsset>("styles_fonts");
        if (json == null)
        {
            Debug.Log("Load json error ");
        }
        else
        {
            Debug.Log("json -> \n" + json);
        }
    }

    /// <summary>
    /// Coroutine that loads the bundle called fileName from StreamingAssets through the WWW class.
    /// It logs each stage, so the log shows how far loading got.
    /// </summary>
    IEnumerator GetAndroidAssetBundle(string fileName)
    {
        string path = Path.Combine(Application.streamingAssetsPath, fileName);
        Debug.Log("[GetAndroidAssetBundle] Path = " + path);
        WWW www = new WWW(path);
        Debug.Log("www path = " + path);
        // Yielding the WWW object waits until its load completes.
        yield return www;
        Debug.Log("www is done");

        AssetBundle bundle = www.assetBundle;
        // Logging whether bundle is null shows whether a bundle was built before the lookup runs
        // on it.
        Debug.Log("bundle is null ? " + (bundle == null));
        TextAsset json = bundle == null ? null : bundle.LoadAsset<TextAsset>("styles_fonts");
        if (json == null)
        {
            Debug.Log("Load json error ");
        }
        else
        {
            Debug.Log("json -> \n" + json);
        }
    }
    /// <summary>
    /// Parses dataStr with SimpleJSON and logs the root object re-serialised; nothing is returned
    /// or stored.
    /// </summary>
    public void GetThemeBeanList(string dataStr)
    {
        // AsObject views the parsed root node as a JSONClass.
        JSONClass Data = JSON.Parse(dataStr).AsObject;
        Debug.Log("[GetThemeBeanList] -> " + Data.ToString());
    }
}
