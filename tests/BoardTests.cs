/*
 * Drives the game through its screens the way a player would, then checks what the board, status
 * bar, dialogs and saved preferences show. The static Board helper turns a compact move list into
 * clicks and drags through Play, waits after each one with Settle until dealing and card
 * animations end, and reads the board back as text through Play.Look. BoardTests and
 * BoardRuleTests both rely on it. Every test starts with Board.Deal, and Board reaches the game
 * through Game.GetInstance on each use. Positions are read as "up" or "down", then the container,
 * then column/index.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Plays the board as a player does, on the preset deals (src/PresetTableauCardsGameData.cs), so the moves
/// are known. A move list: "AH" taps a card, "10C>JD" drags a card onto a card, "KS>T3" / "AS>F0" onto
/// tableau column 3 / foundation 0 (its top card, or its base when empty), "D" taps the stock (its top
/// card, or the empty base to recycle), "U" taps Undo.
static class Board
{
    /// <summary>
    /// Scene path prefixes for the bottom menu bar, the status bar, the dialog canvas and the Magic
    /// Stick dialog. They end with a slash so a child name can be appended directly.
    /// </summary>
    public const string Bar = "Canvas/MenuBarBottom/";
    public const string Status = "Canvas/StatusBar/";
    public const string Dialogs = "DialogCanvas/";
    public const string Magic = "DialogCanvas/DialogUseMagic/";

    /// Preset 0, draw one: the last move turns up the last tableau card.
    public const string Solve = "AH 5C>6D 6D>7C QH>KC 7C>8D 8D>9S 9S>10H 4C>5H 10H>JS 2H JS>QH KC>T1 10S>JD " +
        "JC>QD D D D 9H>10S D D D KS>T3 QD>KS 10C>JH D D D 8C>9H 7D>8C AC 3H 4H D D D 2C 3C 4C 5H JH>QS";

    /// Preset 0, Vegas draw one (no recycle): the last move leaves no useful move, with three cards
    /// still in the stock and two aces buried in the waste.
    public const string DeadEnd = "AH 10C>JD D D D 9H>10C D D D D D D D D D D D D D D D D D D 5S>6D";

    /// <summary>
    /// Looked up again on every use, so after a reboot these refer to the current instance.
    /// </summary>
    public static Game TheGame { get { return Game.GetInstance(); } }
    public static GameView View { get { return Game.GetInstance().gameView; } }

    /// Starts the program and lets the first deal (preset 0) end.
    public static void Deal()
    {
        Play.Boot();
        Settle();
    }

    /// Runs frames until no deal or card animation is running.
    public static void Settle()
    {
        // The loop stops once the view is neither dealing nor animating, or after 300 waits of 0.1
        // s (30 s of game time). In the second case it returns without failing, and the caller's
        // own assertions have to catch the unsettled board.
        for (int i = 0; i < 300 && (View.currentState == GameView.State.DealingCards || View.isRunningAnimate); i++)
        {
            Play.Wait(0.1f);
        }
        // One more frame: a dialog shown at the end of a move starts then.
        Play.Wait(0.05f);
    }

    public static void Act(string moves)
    {
        // Moves are separated by single spaces.
        foreach (string move in moves.Split(' '))
        {
            if (move == "D")
            {
                // The stock is column 0 of DECK. Its last element is the top card; when the column
                // is empty, the base is tapped to recycle the waste.
                List<CardModel> stock = View[ContainerType.DECK][0];
                Play.Click(stock.Count > 0 ? "card:" + Start.Code(stock[stock.Count - 1]) : "GameView/Deck/cardbase0", 0.1f);
            }
            else if (move == "U")
            {
                Play.Click(Bar + "ButtonUndo", 0.1f);
            }
            else if (move.Contains(">"))
            {
                string[] ends = move.Split('>');
                Play.Drag("card:" + ends[0], Spot(ends[1]), 0.1f);
            }
            else
            {
                Play.Click("card:" + move, 0.1f);
            }
            // Each move settles before the next one, so the next move finds cards in their final
            // places, for example the top of the stock.
            Settle();
        }
    }

    /// All moves of a list but the last, and the last.
    public static void ActUpToLast(string moves, out string last)
    {
        // Needs at least two moves: with no space, cut is -1 and Substring throws
        // ArgumentOutOfRangeException. For "A B C", cut is 3, "A B" is played and last is "C".
        int cut = moves.LastIndexOf(' ');
        Act(moves.Substring(0, cut));
        last = moves.Substring(cut + 1);
    }

    static string Spot(string name)
    {
        // Only T or F followed by a single digit is read as a column, so just columns 0–9 can be
        // named. Anything else, such as "T10", is taken as a card code.
        if (name.Length == 2 && (name[0] == 'T' || name[0] == 'F') && char.IsDigit(name[1]))
        {
            bool tableau = name[0] == 'T';
            List<CardModel> col = View[new ColumnPosition(tableau ? ContainerType.TABLEAU : ContainerType.FOUNDATION, name[1] - '0')];
            // A non-empty column is targeted through its top card, and an empty one through the
            // cardbase numbered with that same digit.
            return col.Count > 0 ? "card:" + Start.Code(col[col.Count - 1])
                : "GameView/" + (tableau ? "Tableau" : "Foundation") + "/cardbase" + name[1];
        }
        return "card:" + name;
    }

    /// Where the start's screen shows a card: "up TABLEAU 0/1".
    public static string At(string card)
    {
        // Takes the text after the card's own name in its Look line. When the card is missing the
        // regex does not match, and the result is an empty string.
        return Regex.Match(Play.Look("card:" + card), @"card:\S+ (.*)").Groups[1].Value.Trim();
    }

    public static int Count(string pattern)
    {
        // The pattern is a regular expression matched over the whole board text. Patterns such as
        // " DECK 0/" count the cards in one column, and a leading word such as " up " also filters
        // by face.
        return Regex.Matches(Play.Look("GameView"), pattern).Count;
    }

    public static string Text(string path)
    {
        return Play.Find(path).GetComponent<Text>().text;
    }

    /// A button of the game menu (Game on the bottom bar), then the deal it may start.
    public static void Menu(string button)
    {
        Play.Click(Bar + "ButtonGame");
        Play.Click(Dialogs + "DialogGameMenu/Frame/MainFrame/" + button);
        // Settles so a deal started by the button has finished dealing before the caller
        // continues.
        Settle();
    }

    /// Flips a toggle of the settings dialog (Game, Settings) and closes it.
    public static void Setting(string toggle)
    {
        Play.Click(Bar + "ButtonGame");
        Play.Click(Dialogs + "DialogGameMenu/Frame/MainFrame/ButtonSettings");
        Play.Click(Dialogs + "DialogSettings/" + toggle);
        // No Settle is done, since a settings change does not start a deal.
        Play.Click(Dialogs + "DialogSettings/ButtonClose");
    }

    /// Vegas scoring, then Replay: the same deal with one pass through the stock.
    public static void ReplayInVegas()
    {
        // The preference is set before Replay so the replayed deal is scored and limited as Vegas.
        Prefs.Instance.SetBool("vegas", true);
        Menu("ButtonReplay");
    }

    /// Runs frames (at most a minute of game time) until the condition holds.
    public static bool Until(System.Func<bool> condition)
    {
        for (int i = 0; i < 600 && !condition(); i++)
        {
            Play.Wait(0.1f);
        }
        // After the last frame the condition is evaluated once more, and that result is returned.
        // Callers assert on it.
        return condition();
    }
}

public class BoardTests
{
    [Fact]
    public void FirstDealIsPresetZeroAndNewGameDealsTheNextPreset()
    {
        Board.Deal();
        string board = Play.Look("GameView");
        Assert.Contains("card:JD up TABLEAU 0/0", board);
        Assert.Contains("card:8H down TABLEAU 6/0", board);
        Assert.Contains("card:QH up TABLEAU 6/6", board);
        Assert.Contains("card:KH down DECK 0/23", board);
        Assert.Equal("SCORE: 0", Board.Text(Board.Status + "TextScore"));
        Board.Act("10C>JD");

        Play.Click(Board.Bar + "ButtonGame");
        // The short wait catches the new deal while its cards are still being dealt.
        Play.Click(Board.Dialogs + "DialogGameMenu/Frame/MainFrame/ButtonNew", 0.1f);
        Assert.Equal(GameView.State.DealingCards, Board.View.currentState);
        Board.Settle();
        Assert.Equal(GameView.State.Running, Board.View.currentState);
        board = Play.Look("GameView");
        Assert.Contains("card:4C up TABLEAU 0/0", board);
        Assert.Contains("card:KS up TABLEAU 1/1", board);
        Assert.Equal("SCORE: 0", Board.Text(Board.Status + "TextScore"));
        Assert.Equal("MOVE: 0", Board.Text(Board.Status + "TextMove"));
        // The first deal and this New Game each count once.
        Assert.Equal(2, Prefs.Instance.GetInt("game_count"));
    }

    [Fact]
    public void ReplayDealsTheSameLayoutAgain()
    {
        Board.Deal();
        string dealt = Play.Look("GameView");
        Board.Act("AH 10C>JD D");
        Assert.NotEqual(dealt, Play.Look("GameView"));
        Board.Menu("ButtonReplay");
        Assert.Equal(dealt, Play.Look("GameView"));
        Assert.Equal("MOVE: 0", Board.Text(Board.Status + "TextMove"));
        Assert.Equal("SCORE: 0", Board.Text(Board.Status + "TextScore"));
        // A Replay is not counted as a new deal.
        Assert.Equal(1, Prefs.Instance.GetInt("game_count"));
    }

    [Fact]
    public void TappingTheStockDrawsOneOrThreeAndTheEmptyStockRecycles()
    {
        Board.Deal();
        Board.Act("D");
        // In draw one the tapped card goes face up to index 0 of DECK column 1, the waste.
        Assert.Equal("up DECK 1/0", Board.At("KH"));
        Assert.Equal("MOVE: 1", Board.Text(Board.Status + "TextMove"));

        Board.Setting("DrawMode/ToggleDrawThree");
        Assert.Equal(3, Prefs.Instance.GetInt("draw_mode"));
        Board.Menu("ButtonNew");
        Board.Act("D");
        Assert.Equal(3, Board.Count(" up DECK 1/"));
        // With the first draw, these make eight taps, and 8 × 3 = 24 empties the stock.
        Board.Act("D D D D D D D");
        Assert.Equal(0, Board.Count(" DECK 0/"));
        Assert.Contains("cardbase0 sprite=deck_recycle", Play.Look("GameView/Deck"));
        Board.Act("D");
        // Recycling turns the whole waste back face down into the stock and leaves the waste
        // empty.
        Assert.Equal(24, Board.Count(" down DECK 0/"));
        Assert.Equal(0, Board.Count(" DECK 1/"));
    }

    [Fact]
    public void DraggingMovesLegalCardsAndRunsAndSendsAnIllegalDropBack()
    {
        Board.Deal();
        Board.Act("10C>JD");
        Assert.Equal("up TABLEAU 0/1", Board.At("10C"));
        Assert.Equal("up TABLEAU 5/4", Board.At("7D"));
        Board.Act("AH>F0");
        Assert.Equal("up FOUNDATION 0/0", Board.At("AH"));
        Assert.Equal("up TABLEAU 4/3", Board.At("5C"));
        Board.Act("5C>6D 6D>7C");
        Assert.Equal("up TABLEAU 4/3", Board.At("6D"));
        Assert.Equal("up TABLEAU 4/4", Board.At("5C"));
        Assert.Equal("up TABLEAU 3/2", Board.At("KC"));
        // Four moves worth 50 + 100 + 50 + 50 = 250: 10C>JD, AH to a foundation, and two column
        // moves.
        Assert.Equal("MOVE: 4", Board.Text(Board.Status + "TextMove"));
        Assert.Equal("SCORE: 250", Board.Text(Board.Status + "TextScore"));

        Transform nine = Play.Find("card:9S").transform;
        Vector3 home = nine.position;
        // With no wait, the refused card is caught still on its way back, more than a unit from
        // its place.
        Play.Drag("card:9S", "card:QH", 0f);
        Assert.True(Vector3.Distance(home, nine.position) > 1f);
        Assert.True(Board.View.isRunningAnimate);
        Board.Settle();
        Assert.True(Vector3.Distance(home, nine.position) < 0.001f);
        Assert.Equal("up TABLEAU 2/2", Board.At("9S"));
        // An illegal drop adds no move.
        Assert.Equal("MOVE: 4", Board.Text(Board.Status + "TextMove"));
    }

    [Fact]
    public void TappingACardMovesItToAFoundationOrColumnOrShakesIt()
    {
        Board.Deal();
        Board.Act("AH");
        Assert.Equal("up FOUNDATION 0/0", Board.At("AH"));
        Board.Act("5C");
        // Tapped, 5C goes onto the open red six at the top of column 3, and AH goes to the first
        // foundation.
        Assert.Equal("up TABLEAU 3/4", Board.At("5C"));

        Play.Click("card:9S", 0.1f);
        CardController nine = Play.Find("card:9S").GetComponent<CardController>();
        Assert.True(nine.isShaking);
        Assert.Equal("auto_move_fail", SoundManager.GetInstance().GetOrCreateAudioSource(SoundManager.AUDIO_SOURCE_AUTO_MOVE_FAIL).clip.name);
        // A second is enough for the shake to end, and the card stays in its column.
        Play.Wait(1f);
        Assert.False(nine.isShaking);
        Assert.Equal("up TABLEAU 2/2", Board.At("9S"));
        // The refused tap on 9S is not counted, so the count stays at the two successful taps.
        Assert.Equal("MOVE: 2", Board.Text(Board.Status + "TextMove"));
    }

    [Fact]
    public void UndoTakesBackADrawAndAMoveWithItsRevealAndScore()
    {
        Board.Deal();
        Board.Act("10C>JD D");
        Assert.Equal("SCORE: 50", Board.Text(Board.Status + "TextScore"));
        // Undo goes back one action at a time: first the draw, so KH returns face down to the top
        // of the stock.
        Board.Act("U");
        Assert.Equal("down DECK 0/23", Board.At("KH"));
        Board.Act("U");
        Assert.Equal("up TABLEAU 5/5", Board.At("10C"));
        // Undoing 10C>JD also turns 7D face down again and removes that move's 50 points.
        Assert.Equal("down TABLEAU 5/4", Board.At("7D"));
        Assert.Equal("SCORE: 0", Board.Text(Board.Status + "TextScore"));
    }

    [Fact]
    public void HintShowsTheNextMoveAndOnADeadEndOffersTheStick()
    {
        Board.Deal();
        string dealt = Play.Look("GameView");
        // Clicked with no wait, so the hint's 10C copy is caught while it is still shown.
        Play.Click(Board.Bar + "ButtonHint");
        Assert.True(Board.View.isRunningHintAnimate);
        Assert.Contains("sprite=card_10c", Play.Look("GameView"));
        Assert.True(Board.Until(() => !Board.View.isRunningHintAnimate));
        Play.Wait(0.1f);
        // Once the hint ends, the board is exactly as dealt, since a hint moves no real card.
        Assert.Equal(dealt, Play.Look("GameView"));

        Board.ReplayInVegas();
        Board.Act(Board.DeadEnd);
        Play.Click(Board.Magic + "ButtonCancel");
        Assert.Null(Play.Find(Board.Magic));
        // After the dead-end dialog is cancelled, Hint reopens it with the same question.
        Play.Click(Board.Bar + "ButtonHint");
        Assert.Equal("No useful move detected. Do you want to use the Magic Stick?", Board.Text(Board.Magic + "TextMessage"));
    }

    [Fact]
    public void AutoHintShowsAHintAfterTenSecondsWithoutAction()
    {
        Board.Deal();
        Board.Setting("ToggleAutoHint");
        Assert.True(Prefs.Instance.GetBool("auto_hint"));
        // The first five seconds are idle time before any move. Because the hint then arrives 9 to
        // 10.5 s after the move, the move must have restarted the idle timer.
        Play.Wait(5f);
        Board.Act("10C>JD");
        float idle = 0;
        for (; idle < 20 && !Board.View.isRunningHintAnimate; idle += 0.1f)
        {
            Play.Wait(0.1f);
        }
        Assert.InRange(idle, 9f, 10.5f);
    }

    [Fact]
    public void AutoCollectAppearsOnceAllIsTurnedUpAndCollectsToTheWin()
    {
        Board.Deal();
        string last;
        Board.ActUpToLast(Board.Solve, out last);
        Assert.Null(Play.Find("Canvas/ButtonAutoCollect"));
        Board.Act(last);
        // A replay deals the cards again, so the button goes until the deal is solved once more.
        Assert.NotNull(Play.Find("Canvas/ButtonAutoCollect"));
        Board.Menu("ButtonReplay");
        Assert.Null(Play.Find("Canvas/ButtonAutoCollect"));
        Board.Act(Board.Solve);
        Play.Click("Canvas/ButtonAutoCollect");
        Assert.Null(Play.Find("Canvas/ButtonAutoCollect"));
        // Collecting runs as its own view state and ends with the game in RunningEnd.
        Assert.Equal(GameView.State.AutoCollecting, Board.View.currentState);
        Assert.True(Board.Until(() => Board.TheGame.currentState == Game.State.RunningEnd));
        Assert.True(Board.View.isFinished);
    }

    [Fact]
    public void MagicStickUsesAStickThenAVideoStick()
    {
        Board.Deal();
        Play.Click("Canvas/ButtonMagicStick");
        Assert.Equal("Use Magic Stick to disclose a potential solution. Use it now?", Board.Text(Board.Magic + "TextMessage"));
        Play.Click(Board.Magic + "ButtonOK");
        Board.Settle();
        Assert.Equal("up FOUNDATION 0/0", Board.At("AC"));
        // The first use spends the one stick held: AC goes to a foundation for 10 points.
        Assert.Equal("SCORE: 10", Board.Text(Board.Status + "TextScore"));
        Assert.Equal(0, Board.TheGame.magicStickCount);

        Play.Click("Canvas/ButtonMagicStick");
        Assert.Equal("Watch a short video to get a free Magic Stick.", Board.Text(Board.Magic + "TextMessage"));
        Play.Click(Board.Magic + "ButtonOK");
        Board.Settle();
        // The stick from the video moves AD for another 15 points, and the button is then
        // disabled.
        Assert.Equal("up FOUNDATION 1/0", Board.At("AD"));
        Assert.Equal("SCORE: 25", Board.Text(Board.Status + "TextScore"));
        Assert.Contains("ButtonMagicStick [button disabled]", Play.Look("Canvas"));
    }

    [Fact]
    public void DeadEndOffersTheStickThenAVideoThenNewGameOrReplay()
    {
        Board.Deal();
        Board.ReplayInVegas();
        // The layout is captured after the Vegas replay so it can be compared with the deal the
        // last dialog restarts.
        string dealt = Play.Look("GameView");
        string last;
        Board.ActUpToLast(Board.DeadEnd, out last);
        // The dialog appears only once the last move makes the dead end.
        Assert.Null(Play.Find(Board.Magic));
        Board.Act(last);
        Assert.Equal("No useful move detected. Do you want to use the Magic Stick?", Board.Text(Board.Magic + "TextMessage"));
        Play.Click(Board.Magic + "ButtonOK");
        Board.Settle();
        Assert.Equal("No useful move detected. Watch a short video to get a free Magic Stick.", Board.Text(Board.Magic + "TextMessage"));
        Play.Click(Board.Magic + "ButtonOK");
        Board.Settle();
        Assert.Null(Play.Find(Board.Magic));
        Assert.Equal("No useful move detected.", Board.Text(Board.Dialogs + "DialogTwoButtons/Frame/TextMessage"));
        Play.Click(Board.Dialogs + "DialogTwoButtons/Frame/ButtonRight");
        Board.Settle();
        // The right-hand button of the final dialog deals this same layout again.
        Assert.Equal(dealt, Play.Look("GameView"));
    }

    [Fact]
    public void StatusBarShowsTimeMovesAndScore()
    {
        Board.Deal();
        Play.Wait(3f);
        // The clock stays at 00:00 until the first move, even after three seconds of waiting.
        Assert.Equal("00:00", Board.Text(Board.Status + "TextTime"));
        Board.Act("10C>JD");
        Play.Wait(61f);
        // 61 seconds after the move, frame steps may round the clock to 01:01 or 01:02.
        Assert.Matches("^01:0[12]$", Board.Text(Board.Status + "TextTime"));
        Assert.Equal("MOVE: 1", Board.Text(Board.Status + "TextMove"));
        Assert.Equal("SCORE: 50", Board.Text(Board.Status + "TextScore"));

        Board.Setting("Scoring/ToggleVegas");
        Board.Menu("ButtonReplay");
        Assert.Equal("00:00", Board.Text(Board.Status + "TextTime"));
        Assert.Equal("MOVE: 0", Board.Text(Board.Status + "TextMove"));
        // Vegas scores are shown with a dollar sign, starting from -52 and rising 5 for AH.
        Assert.Equal("SCORE: $-52", Board.Text(Board.Status + "TextScore"));
        Board.Act("AH");
        Assert.Equal("SCORE: $-47", Board.Text(Board.Status + "TextScore"));
    }

    [Fact]
    public void WinSavesTheStatsCelebratesAndShowsTheResult()
    {
        Board.Deal();
        Board.Act(Board.Solve);
        Play.Click("Canvas/ButtonAutoCollect");
        Assert.True(Board.Until(() => Board.TheGame.currentState == Game.State.RunningEnd));
        Assert.Equal(1, Prefs.Instance.GetInt("win_count"));
        int best = Prefs.Instance.GetInt("high_score_standard");
        // Standard adds a time and move bonus to the final score.
        Assert.True(best > Board.TheGame.score);
        Assert.NotNull(Play.Find("Canvas/ButtonSkipCelebrate"));
        // The celebration throws the cards off the foundations one by one.
        Play.Wait(2f);
        // Two seconds in, only some cards have been thrown off, so between 40 and 50 remain on the
        // foundations.
        Assert.InRange(Board.Count(" up FOUNDATION "), 40, 50);

        Play.Click("Canvas/ButtonSkipCelebrate", 1.5f);
        Assert.Null(Play.Find("Canvas/ButtonSkipCelebrate"));
        // The result dialog shows the same score that was saved as the best.
        Assert.Equal(best.ToString(), Board.Text(Board.Dialogs + "DialogGameResult/panelResult/Panel/Row4/TextScore"));
        // One win unlocks a backdrop, shown after the next deal.
        Board.Menu("ButtonNew");
        Assert.NotNull(Play.Find(Board.Dialogs + "DialogAwardItem"));
    }

    [Fact]
    public void WingBoxAtTwoMinutesGivesAStickForAVideo()
    {
        Board.Deal();
        Board.Act("10C>JD");
        Play.Wait(115f);
        // At 115 s after the move the box is not yet shown; by 121 s it is, which covers the
        // two-minute mark.
        Assert.Null(Play.Find("Canvas/WingBox"));
        Play.Wait(6f);
        Play.Click("Canvas/WingBox/Button");
        Assert.Equal("Watch a short video to get a free Magic Stick.", Board.Text(Board.Magic + "TextMessage"));
        Play.Click(Board.Magic + "ButtonOK");
        Play.Wait(0.5f);
        Assert.Null(Play.Find(Board.Magic));
        Assert.Null(Play.Find("Canvas/WingBox"));
        // One stick from the start plus one from the video.
        Assert.Equal(2, Board.TheGame.magicStickCount);
        Assert.NotNull(Play.Find("Canvas/ButtonMagicStick/Image"));
    }

    [Fact]
    public void LeftHandModeMirrorsTheBoardAndTheStickButton()
    {
        Board.Deal();
        float stock = Play.Find("GameView/Deck/cardbase0").transform.position.x;
        float column = Play.Find("GameView/Tableau/cardbase0").transform.position.x;
        Assert.True(Play.Find("GameView/Foundation/cardbase3").transform.position.x < stock);
        Board.Setting("ToggleLeftHand");
        Assert.True(Prefs.Instance.GetBool("left_hand_mode"));

        // Left-hand mode mirrors positions around x = 0. For the stock, 0.05 is an absolute
        // tolerance; for the column and card, 3 is a count of decimal places.
        Assert.Equal(-stock, Play.Find("GameView/Deck/cardbase0").transform.position.x, 0.05);
        Assert.Equal(-column, Play.Find("GameView/Tableau/cardbase0").transform.position.x, 3);
        Assert.Equal(-column, Play.Find("card:JD").transform.position.x, 3);
        Assert.True(Play.Find("GameView/Foundation/cardbase0").transform.position.x > -stock);
        // In left-hand mode the stick button is replaced by a left-side copy that works the same
        // way.
        Assert.Null(Play.Find("Canvas/ButtonMagicStick"));
        Play.Click("Canvas/ButtonMagicStickLeft");
        Play.Click(Board.Magic + "ButtonOK");
        Board.Settle();
        Assert.Equal("up FOUNDATION 0/0", Board.At("AC"));
    }
}
