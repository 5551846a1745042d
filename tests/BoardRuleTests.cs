/*
 * Checks the Klondike rules beneath the screens: move legality, scoring in Standard and Vegas, the
 * Vegas stock limits, hints, dead ends, how deals are chosen and the Vegas running total. The
 * tests drive the game with the Board helper from BoardTests.cs. They also reach two non-public
 * members by reflection: GameView's TestMove method, to ask whether a move is legal without making
 * it, and Game's mLastInitGameData field, to see which deal was started last. Preferences written
 * here with Prefs.Instance stay in force for the menu actions that follow within the same test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

/// The rules the board play rests on, played on the preset deals (moves as in Board, BoardTests.cs).
public class BoardRuleTests
{
    /// GameView.TestMove for a card onto a column, asked of the game's own view.
    static GameView.MoveResultCode TestMove(string card, ContainerType type, int col)
    {
        // The source position comes from the card's CardController data id. The target index is
        // the column's current count, one past its top card, which is the slot a dropped card
        // would fill. Nothing is moved, so several questions can be asked of the same board.
        GameView view = Board.View;
        CardPosition from = view.GetCardPositionById(Play.Find("card:" + card).GetComponent<CardController>().data.id);
        CardPosition to = new CardPosition(type, col, view[new ColumnPosition(type, col)].Count);
        // TestMove is non-public and is looked up by name. If it is renamed or its parameters
        // change, GetMethod returns null or Invoke throws over the arguments, and every assertion
        // that uses it fails.
        MethodInfo test = typeof(GameView).GetMethod("TestMove", BindingFlags.Instance | BindingFlags.NonPublic);
        return (GameView.MoveResultCode)test.Invoke(view, new object[] { from, to, (int)ushort.MaxValue });
    }

    static BasicGameData LastDeal()
    {
        // The field holds the deal data Game last started from. Callers cast it further to
        // PresetTableauCardsGameData or NumberedBasicGameData to tell a preset deal from a
        // numbered one.
        FieldInfo deal = typeof(Game).GetField("mLastInitGameData", BindingFlags.Instance | BindingFlags.NonPublic);
        return (BasicGameData)deal.GetValue(Board.TheGame);
    }

    [Fact]
    public void MovesFollowTheKlondikeRules()
    {
        Board.Deal();
        // After these moves, column 0 holds JD with 10C on top, and foundation 0 holds AH. The
        // questions below are asked against that board without playing any of them.
        Board.Act("AH>F0 10C>JD D");
        // 9S onto 10C is black on black, so it fails on color; 6D onto 10C has the right colors
        // but the wrong value.
        Assert.Equal(GameView.MoveResultCode.ErrorSameColor, TestMove("9S", ContainerType.TABLEAU, 0));
        Assert.Equal(GameView.MoveResultCode.ErrorValueUnordered, TestMove("6D", ContainerType.TABLEAU, 0));
        // 5C goes onto the red six at the top of column 3. Leaving its own column uncovers a
        // face-down card, hence the reveal code.
        Assert.Equal(GameView.MoveResultCode.OkMoveAndReveal, TestMove("5C", ContainerType.TABLEAU, 3));
        Assert.Equal(GameView.MoveResultCode.ErrorNonAceToFoundation, TestMove("6D", ContainerType.FOUNDATION, 1));
        Assert.Equal(GameView.MoveResultCode.ErrorDiffSuitToFoundation, TestMove("5C", ContainerType.FOUNDATION, 0));
        Assert.Equal(GameView.MoveResultCode.ErrorUnorderedToFoundation, TestMove("QH", ContainerType.FOUNDATION, 0));
        // JD has 10C on it, so the drag would carry two cards to a foundation.
        Assert.Equal(GameView.MoveResultCode.ErrorTooManyCardToFoundation, TestMove("JD", ContainerType.FOUNDATION, 1));
        Assert.Equal(GameView.MoveResultCode.ErrorCardToDeck, TestMove("9S", ContainerType.DECK, 1));

        // Preset 1: the lone four of clubs leaves an empty column that only a king may take.
        Board.Menu("ButtonNew");
        Assert.Equal(GameView.MoveResultCode.OkMove, TestMove("4C", ContainerType.TABLEAU, 6));
        Board.Act("4C>5H");
        // After 4C>5H, column 0 is empty. 3D is refused there, while KS, moved off the face-down
        // card under it in column 1, is accepted with a reveal.
        Assert.Equal(GameView.MoveResultCode.ErrorNonKingToFree, TestMove("3D", ContainerType.TABLEAU, 0));
        Assert.Equal(GameView.MoveResultCode.OkMoveAndReveal, TestMove("KS", ContainerType.TABLEAU, 0));
    }

    /// Standard: tableau to foundation 100, stock to foundation 150, stock or a first move to a column 50,
    /// foundation to a column -100. Vegas: 5 in and out of a foundation. Undo takes each back.
    [Theory]
    [InlineData(false, "100 150 200 250 300 350 400 450 450 450 450 450 600 650 550 650 600 450")]
    [InlineData(true, "-47 -47 -47 -47 -47 -47 -47 -47 -47 -47 -47 -47 -42 -42 -47 -42 -42 -47")]
    public void ScoreFollowsTheScoringMethodAndUndoTakesItBack(bool vegas, string scores)
    {
        Board.Deal();
        if (vegas)
        {
            Board.ReplayInVegas();
        }
        // One score per move, read after that move has settled. The joined string must match the
        // whole trace.
        var seen = new List<int>();
        // Standard trace: AH 100, then +50 for each of the next seven moves up to 450; the four
        // draws leave 450; AS from the stock 600; 9H>10C 650; AS>2H back to a column 550; the
        // three Undos give 650, 600, 450. Vegas starts at -52: AH gives -47, AS -42, AS>2H -47,
        // and the Undos give -42, -42, -47.
        foreach (string move in "AH 5C>6D 6D>7C QH>KC 8D>9S 9S>10H 4C>5H 10H>JS D D D D AS 9H>10C AS>2H U U U".Split(' '))
        {
            Board.Act(move);
            seen.Add(Board.TheGame.score);
        }
        Assert.Equal(scores, string.Join(" ", seen));
    }

    [Theory]
    [InlineData(true, 1, 0)]
    [InlineData(true, 3, 2)]
    [InlineData(false, 3, 3)]
    public void VegasLimitsTheRecyclesAndTheStockShowsBanned(bool vegas, int drawMode, int recycles)
    {
        Board.Deal();
        Prefs.Instance.SetBool("vegas", vegas);
        Prefs.Instance.SetInt("draw_mode", drawMode);
        Board.Menu("ButtonNew");
        // The 24 stock cards take 24 taps in draw one and 8 in draw three. An extra D on an empty
        // stock recycles the waste back into it.
        string pass = string.Join(" ", Enumerable.Repeat("D", 24 / drawMode));
        for (int i = 0; i < recycles; i++)
        {
            // Each loop is one full pass plus a recycle, after which all 24 cards must be back in
            // the stock. Vegas draw one allows no recycle, Vegas draw three allows two, and
            // Standard is not limited to the three tried here.
            Board.Act(pass + " D");
            Assert.Equal(24, Board.Count(" DECK 0/"));
        }
        Board.Act(pass);
        // Once the allowed recycles are used up, the empty stock base shows the banned sprite, and
        // the final tap recycles nothing.
        Assert.Contains(vegas ? "sprite=deck_banned" : "sprite=deck_recycle", Play.Look("GameView/Deck"));
        Board.Act("D");
        Assert.Equal(vegas ? 0 : 24, Board.Count(" DECK 0/"));
    }

    /// The hint's card copy on the board, by the card's sprite.
    static UnityEngine.Transform HintCopy(string sprite)
    {
        UnityEngine.Transform board = Board.View.transform;
        for (int i = 0; i < board.childCount; i++)
        {
            UnityEngine.SpriteRenderer renderer = board.GetChild(i).GetComponent<UnityEngine.SpriteRenderer>();
            // The hint is drawn as a sprite copy, so a child carrying the card's sprite but no
            // CardController is the copy and not the card itself. The first such child is taken,
            // and null is returned if there is none.
            if (board.GetChild(i).GetComponent<CardController>() == null && renderer != null && renderer.sprite != null && renderer.sprite.name == sprite)
            {
                return board.GetChild(i);
            }
        }
        return null;
    }

    static bool HintReaches(string sprite, string spot)
    {
        // The target's x is read before the hint starts. Only the x position is compared, to
        // within 0.01, and Until allows up to a minute of frames.
        float x = Play.Find(spot).transform.position.x;
        Play.Click(Board.Bar + "ButtonHint", 0f);
        UnityEngine.Transform copy = HintCopy(sprite);
        return copy != null && Board.Until(() => System.Math.Abs(copy.position.x - x) < 0.01f);
    }

    [Fact]
    public void HintsPreferAColumnMoveThenADrawTowardAPlayableStockCard()
    {
        Board.Deal();
        Assert.True(HintReaches("card_10c", "GameView/Tableau/cardbase0"));
        // The next move waits until the first hint's animation is over.
        Board.Until(() => !Board.View.isRunningHintAnimate);
        Board.Act("10C>JD");
        // The nine of hearts, third in the stock, fits the ten of clubs: the hint draws (a card back slides).
        Assert.True(HintReaches("cardback", "GameView/Deck/cardbase1"));
    }

    /// After a dead end every New Game deals from the winnable library (twenty deals), one that is not
    /// among the ten recent deals, for more New Games in a row than the history holds.
    [Fact]
    public void DeadEndSkipsWasteCardsThatCannotComeBackAndTheNextDealsAreWinnableOnes()
    {
        Board.Deal();
        Board.ReplayInVegas();
        string last;
        // The dead end must come from the very last move, so the board is checked once before that
        // move and once after it.
        Board.ActUpToLast(Board.DeadEnd, out last);
        Assert.False(Board.View.isDeadEnd);
        Board.Act(last);
        // Three cards are left in the stock that can no longer be reached, since Vegas draw one
        // allows no recycle.
        Assert.Equal(3, Board.Count(" DECK 0/"));
        Assert.True(Board.View.isDeadEnd);

        // A player past the three preset deals.
        Prefs.Instance.SetInt("game_count", 3);
        // Every game number the selector holds, by index from 0 to one below its capacity.
        IEnumerable<int> library = Enumerable.Range(0, CardDistributionSelector.GetCapacity()).Select(CardDistributionSelector.GetGameNumber);
        var dealt = new List<int>();
        // The twenty New Games run on a worker task so that a New Game that never returns fails
        // the test after 60 seconds instead of hanging it. An assertion failing inside the task
        // faults it, and Wait then throws AggregateException, so the test still fails.
        Task newGames = Task.Run(() =>
        {
            for (int i = 0; i < 20; i++)
            {
                Board.Menu("ButtonNew");
                NumberedBasicGameData deal = Assert.IsType<NumberedBasicGameData>(LastDeal());
                Assert.Contains(deal.gameNumber, library);
                // Only the last ten deals are checked. While fewer than ten have been dealt, Skip
                // gets a negative count and keeps all of them; at i = 3, for example, Skip(-7)
                // keeps all three.
                Assert.DoesNotContain(deal.gameNumber, dealt.Skip(dealt.Count - 10));
                dealt.Add(deal.gameNumber);
                CardModel top = deal[ContainerType.TABLEAU][6][6];
                // The seventh card of column 6 must be dealt face up on top of that column.
                Assert.Equal("up TABLEAU 6/6", Board.At(Start.Code(top)));
            }
        });
        Assert.True(newGames.Wait(TimeSpan.FromSeconds(60)), "a New Game did not end");
    }

    [Fact]
    public void TheFirstThreeDealsAreThePresetsThenNumberedDeals()
    {
        Board.Deal();
        Assert.Equal(0, ((PresetTableauCardsGameData)LastDeal()).presetIndex);
        Board.Menu("ButtonNew");
        Board.Menu("ButtonNew");
        // The second New Game deals preset 2, which starts with 9S alone on column 0.
        Assert.Equal("up TABLEAU 0/0", Board.At("9S"));
        Assert.Equal(2, ((PresetTableauCardsGameData)LastDeal()).presetIndex);
        Board.Menu("ButtonNew");
        Assert.IsType<NumberedBasicGameData>(LastDeal());
        // The count rises by one for each deal, the first one included: three presets plus one
        // numbered deal.
        Assert.Equal(4, Prefs.Instance.GetInt("game_count"));
    }

    [Fact]
    public void InVegasAllCardsTurnedUpIsNotAutoCollectableWhileTheStockHasCards()
    {
        Board.Deal();
        Board.ReplayInVegas();
        Board.Act(Board.Solve);
        Assert.Equal(0, Board.Count(" down TABLEAU "));
        // With no recycle in Vegas draw one, Solve clears the tableau but leaves 12 cards in the
        // stock.
        Assert.Equal(12, Board.Count(" DECK 0/"));
        Assert.False(Board.View.isAutoCollectable);
        Assert.Null(Play.Find("Canvas/ButtonAutoCollect"));
    }

    [Fact]
    public void VegasCumulativeCarriesTheTotalAcrossDealsAndWins()
    {
        Board.Deal();
        Prefs.Instance.SetBool("vegas", true);
        Prefs.Instance.SetBool("vegas_cumulative", true);
        Board.Menu("ButtonNew");
        // Each Vegas deal costs 52, and with the cumulative setting on, a Replay adds another -52
        // to the running total.
        Assert.Equal(-52, Board.TheGame.score);
        Board.Menu("ButtonReplay");
        Assert.Equal(-104, Board.TheGame.score);
        Assert.Equal(-104, Prefs.Instance.GetInt("vegas_cumulative_score"));

        // The debug one-key win (four quick taps on the status bar): 52 cards at 5 each.
        for (int i = 0; i < 4; i++)
        {
            Play.Click(Board.Status + "ButtonGoldFinger", 0.1f);
        }
        Play.Click(Board.Dialogs + "DialogGoldFinger/ButtonOneKeyWin");
        Assert.True(Board.Until(() => Board.TheGame.currentState == Game.State.RunningEnd));
        // The win adds 52 × 5 = 260 to -104, giving 156. The next deal takes 52 from that, giving
        // 104.
        Assert.Equal(156, Prefs.Instance.GetInt("vegas_cumulative_score"));
        Board.Menu("ButtonNew");
        Assert.Equal(104, Board.TheGame.score);
    }
}
