/*
 * Checks that the deal data classes produce valid Klondike layouts and repeat them exactly.
 * AssertKlondike requires seven tableau columns holding 1 to 7 cards, with only the last card of
 * each column face up. It also requires 24 cards in the deck and each id 0–51 exactly once across
 * both. Layout flattens every container into ids so that two deals can be compared. Test
 * parallelization is disabled for the whole assembly, so the tests in all three files run one at a
 * time.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DealTests
{
    static List<int> Layout(BasicGameData data)
    {
        List<int> ids = new List<int>();
        for (int c = 0; c < data.containerCount; c++)
        {
            foreach (List<CardModel> col in data[(ContainerType)c])
            {
                // Face-up cards get 100 added, so face state is part of the comparison: a face-up
                // card 7 becomes 107.
                ids.AddRange(col.Select(card => card.frontIsShown ? card.id + 100 : card.id));
            }
        }
        return ids;
    }

    static void AssertKlondike(BasicGameData data)
    {
        List<CardModel>[] tableau = data[ContainerType.TABLEAU];
        Assert.Equal(7, tableau.Length);
        for (int i = 0; i < 7; i++)
        {
            Assert.Equal(i + 1, tableau[i].Count);
            Assert.True(tableau[i][i].frontIsShown);
            Assert.All(tableau[i].Take(i), card => Assert.False(card.frontIsShown));
        }
        Assert.Equal(24, data[ContainerType.DECK][0].Count);
        List<int> all = tableau.SelectMany(col => col).Concat(data[ContainerType.DECK][0]).Select(card => card.id).ToList();
        Assert.Equal(Enumerable.Range(0, 52), all.OrderBy(id => id));
    }

    [Fact]
    public void NumberedDealIsFixedByItsNumberAndIsAKlondikeLayout()
    {
        // Two deals with the same second argument give identical layouts, and 4243 gives a
        // different one.
        NumberedBasicGameData a = new NumberedBasicGameData(1, 4242);
        NumberedBasicGameData b = new NumberedBasicGameData(1, 4242);
        NumberedBasicGameData c = new NumberedBasicGameData(1, 4243);
        a.DealCards();
        b.DealCards();
        c.DealCards();
        AssertKlondike(a);
        AssertKlondike(c);
        Assert.Equal(Layout(a), Layout(b));
        Assert.NotEqual(Layout(a), Layout(c));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void EachPresetDealsItsOwnFixedLayout(int preset)
    {
        PresetTableauCardsGameData a = new PresetTableauCardsGameData(1, preset);
        // The first argument differs (1 and 3) yet the layouts match, so the preset alone fixes
        // the deal. The next preset, wrapping 2 to 0, must differ.
        PresetTableauCardsGameData b = new PresetTableauCardsGameData(3, preset);
        a.DealCards();
        b.DealCards();
        AssertKlondike(a);
        Assert.Equal(Layout(a), Layout(b));
        PresetTableauCardsGameData other = new PresetTableauCardsGameData(1, (preset + 1) % 3);
        other.DealCards();
        Assert.NotEqual(Layout(a), Layout(other));
    }
}
