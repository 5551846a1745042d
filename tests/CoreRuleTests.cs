/*
 * Checks core engine rules with xUnit: SimpleJSON parsing, round trips and typed reads, how a
 * missing key behaves when read and when stored through Prefs, the frame timing of the ActionRun
 * family under EngineLoop.Step, card flips, dismissal events of dialogs, and Message decoding from
 * comma-separated text. Tests that use Prefs or the scene call Play.Boot first. The UI is then
 * driven by hierarchy paths given to Play.Click, Play.Find and Play.Look. ActionHost is an empty
 * MonoBehaviour whose only job is to be the host component passed to each action.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// Runs the actions under test.
public class ActionHost : MonoBehaviour
{
}

public class CoreRuleTests
{
    /// <summary>
    /// The input mixes escaped quotes, a unicode escape, an escaped slash, a negative int, a float,
    /// null, nested arrays and an empty object. Writing the parsed tree, parsing that output and
    /// writing it again must give the same text, so one round trip reaches a fixed point.
    /// </summary>
    [Fact]
    public void JsonReadsBackWhatItWritesAndReadsValuesByType()
    {
        string text = "{ \"name\": \"a \\\"b\\\" \\u00e9\\/c\", \"n\": -12, \"f\": 2.5, \"none\": null,"
            + " \"list\": [1, {\"k\": [true, false]}, []], \"empty\": {} }";
        JSONNode node = JSON.Parse(text);
        string written = node.ToString();
        Assert.Equal(written, JSON.Parse(written).ToString());
        Assert.Equal("a \"b\" \u00e9/c", (string)node["name"]);
        Assert.Equal(-12, node["n"].AsInt);
        Assert.Equal(2.5f, node["f"].AsFloat);
        // A JSON null casts to a null string, not to the text "null".
        Assert.Null((string)node["none"]);
        Assert.Equal(3, node["list"].AsArray.Count);
        // A boolean cast to string gives its text, so the second value of "k" reads as "false".
        Assert.Equal("false", (string)node["list"].AsArray[1]["k"].AsArray[1]);
        Assert.Equal(0, node["empty"].Count);
    }

    [Fact]
    public void AMissingKeyReadsAsNullAndAttachesTheContainerItIsAskedAs()
    {
        JSONClass json = JSON.Parse("{\"id\":\"1\"}").AsObject;
        // Reading an absent key compares equal to null and casts to a null string. The serialized
        // object afterwards shows that a plain read adds no key.
        Assert.True(json["arr"] == null);
        Assert.Null((string)json["arr"]);
        Assert.Equal("{\"id\":\"1\"}", json.ToString());

        // As AssetBundleUtils records a download: the array made from the missing key is kept.
        Play.Boot(0f);
        // Asking the missing "arr" for AsArray creates an array that stays attached, so the Add
        // survives SetJson. The second read-modify-write appends to the stored array, giving both
        // ids in insertion order.
        JSONClass downloaded = Prefs.Instance.GetJson("local_asset");
        downloaded["arr"].AsArray.Add("1010002");
        Prefs.Instance.SetJson("local_asset", downloaded);
        downloaded = Prefs.Instance.GetJson("local_asset");
        downloaded["arr"].AsArray.Add("1020001");
        Prefs.Instance.SetJson("local_asset", downloaded);
        Assert.Equal("{\"arr\":[\"1010002\",\"1020001\"]}", Prefs.Instance.GetJson("local_asset").ToString());
    }

    [Fact]
    public void ActionsFinishAfterTheFramesTheirPartsTake()
    {
        Play.Boot(0f);
        ActionHost host = new GameObject("Host").AddComponent<ActionHost>();
        var done = new Dictionary<string, int>();
        // frame is captured by reference in the callbacks, so each one records the loop's frame at
        // the moment it fires. Every action is started at frame 0.
        int frame = 0;
        // A frame is 1/30 s: a 0.05 s wait takes 2 frames, a 0.15 s wait 5.
        var actions = new Dictionary<string, ActionRun>
        {
            { "sequence", new ActionRunSequence(host, new ActionRunWait(host, 0.05f), new ActionRunCallFunc(host, () => done["call"] = frame), new ActionRunWait(host, 0.05f)) },
            { "spawn", new ActionRunSpawn(host, new ActionRunWait(host, 0.05f), new ActionRunWait(host, 0.15f)) },
            { "repeat", new ActionRunRepeat(host, new ActionRunWait(host, 0.05f), 3) },
            { "stopped", new ActionRunRepeat(host, new ActionRunWait(host, 0.05f), -1) }
        };
        foreach (KeyValuePair<string, ActionRun> action in actions)
        {
            string name = action.Key;
            // name is a per-iteration local, so each callback writes under its own key.
            action.Value.doneCallback = a => done[name] = frame;
            action.Value.Run();
        }
        // Ten steps advance frames 1 to 10. Trace: sequence waits 2 frames, calls at 2 and waits 2
        // more to finish at 4. spawn runs both waits side by side and ends with the longer one at
        // 5. repeat runs its 2-frame wait 3 times and ends at 6.
        for (frame = 1; frame <= 10; frame++)
        {
            if (frame == 8)
            {
                // The endless repeat (count -1) is stopped before the eighth step. The expected
                // dictionary has no "stopped" entry, so a stopped action never calls doneCallback.
                actions["stopped"].Stop();
            }
            EngineLoop.Step();
        }
        Assert.Equal(new Dictionary<string, int> { { "call", 2 }, { "sequence", 4 }, { "spawn", 5 }, { "repeat", 6 } }, done);
    }

    [Fact]
    public void FlipShowsTheOtherFaceOfACardAndFlipsBack()
    {
        Play.Boot(5f);
        // Picks the code of the first card that GameView lists as face down on the tableau.
        string code = Regex.Match(Play.Look("GameView"), @"card:(\S+) down TABLEAU").Groups[1].Value;
        CardController card = Play.Find("card:" + code).GetComponent<CardController>();
        // A 90-degree turn over 0.25 s, followed by a 0.5 s wait, must leave the card face up with
        // its front sprite. The turn at -90 degrees then returns it to its back.
        new ActionRunFlip(card, card.spriteRenderer.transform, new Vector3(0, 90, 0), 0.25f).Run();
        Play.Wait(0.5f);
        Assert.Contains("card:" + code + " up", Play.Look("GameView"));
        Assert.Same(card.frontSprite, card.spriteRenderer.sprite);
        new ActionRunFlip(card, card.spriteRenderer.transform, new Vector3(0, -90, 0), 0.25f).Run();
        Play.Wait(0.5f);
        Assert.Contains("card:" + code + " down", Play.Look("GameView"));
        Assert.Same(card.backSprite, card.spriteRenderer.sprite);
    }

    [Fact]
    public void DismissRaisesTheDismissEventsOnceAndRemovesTheDialog()
    {
        Play.Boot(5f);
        Play.Click("Canvas/MenuBarBottom/ButtonGame");
        // The daily challenge dialog opens with its show animation. plain is a bare
        // DialogController created in code.
        Play.Click("DialogCanvas/DialogGameMenu/Frame/MainFrame/ButtonDailyChallenge", 1f);
        DialogController animated = Play.Find("DialogCanvas/DialogDailyChallenge").GetComponent<DialogController>();
        DialogController plain = new GameObject("Plain").AddComponent<DialogController>();
        var events = new List<string>();
        animated.onDialogEvent += (d, e) => events.Add("animated " + e);
        plain.onDialogEvent += (d, e) => events.Add("plain " + e);
        Play.Wait(0.1f);
        // Double taps on the close buttons.
        Play.Click("DialogCanvas/DialogDailyChallenge/ButtonClose", 0f);
        Play.Click("DialogCanvas/DialogDailyChallenge/ButtonClose", 0f);
        plain.Dismiss();
        plain.Dismiss();
        Play.Wait(1f);
        // The animated dialog finished showing during the 1 s click wait, before its handler was
        // added, so only the plain dialog reports AnimateShowFinish. Each dialog reports dismiss
        // start and finish once despite two requests, and both are gone afterwards.
        Assert.Equal(new[] { "plain AnimateShowFinish", "animated AnimateDismissStart", "plain AnimateDismissStart", "plain AnimateDismissFinish", "animated AnimateDismissFinish" }, events);
        Assert.Null(Play.Find("DialogCanvas/DialogDailyChallenge"));
        Assert.Null(Play.Find("Plain"));
    }

    [Theory]
    [InlineData("4005,-1,1,com.solitaire.holiday_pack", 4005, -1, 1, "com.solitaire.holiday_pack")]
    [InlineData("4402,100,0,{\"a\":1,\"b\":[1,2]}", 4402, 100, 0, "{\"a\":1,\"b\":[1,2]}")]
    [InlineData("4319,0,0,", 4319, 0, 0, "")]
    [InlineData("4103", 4103, 0, 0, "")]
    public void MessagesDecodeThreeNumbersAndTheRestAsExtra(string text, int what, int arg1, int arg2, string extra)
    {
        // The first three comma fields become what, arg1 and arg2. Everything after the third
        // comma is extra, commas included, as in the JSON row. Fields that are absent read as 0,
        // and extra reads as empty, as "4103" shows.
        Message message = Message.Obtain(text);
        Assert.Equal(new object[] { what, arg1, arg2, extra }, new object[] { message.what, message.arg1, message.arg2, message.extra });
    }
}
