using UnityEngine;
using System;

/// <summary>
/// Ids and values run from 0 to 51 with value = suit + number * 4, so value 13 is the 2 of Club.
/// </summary>
public class CardModel : ICloneable {
    public enum Suit { DIAMOND, CLUB, HEART, SPADE}
    public enum SuitColor { BLACK, RED}
    private static readonly char[] suitSigns = { '♦', '♣', '♥', '♠' };
    private static readonly char[] suitChars = { 'D', 'C', 'H', 'S' };
    private static readonly string[] numberStrs = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    /// <summary>
    /// Negative values are false for frontIsShown
    /// </summary>
    private int mCardValue;
    private int mId;
    
    public CardModel(int id, int value, bool frontShown) {
        this.mId = id;
        // The value is stored shifted by one, so that value 0 (the Ace of Diamonds) keeps a sign
        // for face down: face up 0 → 1, face down 0 → -1.
        this.mCardValue = frontShown ? (value + 1) : (-value - 1);
	}

    public int id {
        get { return mId; }
    }

    public static SuitColor GetSuitColor(Suit suit) {
        // Even suits (Diamond, Heart) map to RED and odd ones (Club, Spade) to BLACK.
        return (SuitColor)(1 - ((int)suit % 2));
    }

    /// <summary>
    /// Returns whether or not the card is faced up
    /// </summary>
    /// <returns>
    /// Returns true if the card is faced up
    /// </returns>
    public bool frontIsShown {
        get { return mCardValue > 0; }
        // Keeps the magnitude, so suit and cardNumber do not change when the card is flipped.
        set { mCardValue = value ? Mathf.Abs(mCardValue) : -Mathf.Abs(mCardValue); }
    }

    /// <summary>
    /// Returns the card's suit
    /// </summary>
    public Suit suit {
        get { return (Suit)((Mathf.Abs(mCardValue) - 1) % 4); }
    }

    /// <summary>
    /// Returns the card's number: 0 - for Ace, ... 12 - for King
    /// </summary>
    public int cardNumber {
        get { return (Mathf.Abs(mCardValue) - 1) / 4; }
    }

    // Returns the card's suit color
    public SuitColor suitColor {
        get { return GetSuitColor(suit); }
    }

    public object Clone() {
        // Shallow copy; all fields are value types, so the copy is independent.
        return this.MemberwiseClone();
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        CardModel other = obj as CardModel;
        // Compares value and face state but not id; GetHashCode is not overridden.
        if (other != null)
            return other.mCardValue == mCardValue;

        return false;
    }

    public override string ToString()
    {
        return (frontIsShown ? '+' : '-') + numberStrs[cardNumber] + suitSigns[(int)suit];
    }

    /// <summary>
    /// Expects "+" or "-", a number from numberStrs, then a suit letter from suitChars, such as
    /// "+10C" → 1 + 9 * 4 = 37.
    /// </summary>
    public static void FromString(string str, out int value, out bool frontShown)
    {
        char suitChar = str[str.Length - 1];
        frontShown = str[0] == '+';
        int cardNum = Array.IndexOf(numberStrs, str.Substring(1, str.Length - 2));
        value = Array.IndexOf(suitChars, suitChar) + Mathf.Abs(cardNum) * suitChars.Length;
    }

    public string GetName()
    {
        return suitSigns[(int)suit] + numberStrs[cardNumber];
    }
}
