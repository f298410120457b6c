using System;

/// <summary>
/// One card. The id (0..51) decides everything else: suit = id / 13 (0 spades, 1 hearts,
/// 2 clubs, 3 diamonds, so even suits are black and odd suits red) and cardNumber = id % 13
/// (0 = ace .. 12 = king).
/// </summary>
public class CardModel : ICloneable
{
    public enum SuitColor
    {
        BLACK,
        RED
    }

    private const string SUIT_LETTERS = "SHCD";
    private static readonly string[] sNumberNames = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

    public CardModel(int id, bool frontIsShown = false)
    {
        this.id = id;
        this.frontIsShown = frontIsShown;
    }

    public int id { get; private set; }

    public bool frontIsShown { get; set; }

    public int suit {
        get { return id / 13; }
    }

    public SuitColor suitColor {
        get { return suit % 2 == 0 ? SuitColor.BLACK : SuitColor.RED; }
    }

    public int cardNumber {
        get { return id % 13; }
    }

    public object Clone()
    {
        return MemberwiseClone();
    }

    /// <summary>
    /// The object name of the card and the name of its face sprite, e.g. "card_1_12" for the king
    /// of hearts.
    /// </summary>
    public string GetName()
    {
        return "card_" + suit + "_" + cardNumber;
    }

    /// <summary>
    /// Short text such as "AS" or "10H"; a face-down card is put in brackets, e.g. "[QD]".
    /// </summary>
    public override string ToString()
    {
        string str = sNumberNames[cardNumber] + SUIT_LETTERS[suit];
        return frontIsShown ? str : "[" + str + "]";
    }
}
