using System;
using System.Collections.Generic;

/// <summary>
/// A new Klondike deal. The deal number alone decides the order of the cards: the 52 ids are
/// shuffled by System.Random(dealNumber) (Fisher-Yates), then dealt row by row onto 7 tableau
/// columns of 1..7 cards with only the top cards face up; the other 24 go face down to the stock.
/// </summary>
public class Game : IBasicGameData
{
    public enum Mode
    {
        Normal,
        DailyChallenge
    }

    private const int kTableauColCount = 7;

    private List<CardModel>[][] mCards;

    public Game(Mode mode, int dealNumber, int drawCount, ScoringMethod scoring = ScoringMethod.STANDARD)
    {
        this.mode = mode;
        this.dealNumber = dealNumber;
        this.drawCount = drawCount;
        this.scoring = scoring;
        Deal();
    }

    public Mode mode { get; private set; }

    public int dealNumber { get; private set; }

    public ScoringMethod scoring { get; private set; }

    public int drawCount { get; private set; }

    public List<CardModel>[] this[ContainerType type] {
        get { return mCards[(int)type]; }
    }

    /// <summary>
    /// The daily challenge of the date; its deal number comes from the card library data.
    /// </summary>
    public static Game CreateDailyChallenge(DateTime date, int drawCount)
    {
        if (CardDistributionSelector.GetCapacity() == 0) {
            CardDistributionSelector.Load();
        }
        return new Game(Mode.DailyChallenge, CardDistributionSelector.GetDistributionValue(date), drawCount);
    }

    private void Deal()
    {
        int[] ids = new int[52];
        for (int i = 0; i < ids.Length; i++) {
            ids[i] = i;
        }
        Random random = new Random(dealNumber);
        for (int i = ids.Length - 1; i > 0; i--) {
            int j = random.Next(i + 1);
            int tmp = ids[i];
            ids[i] = ids[j];
            ids[j] = tmp;
        }

        // DECK: 0 = stock (DeckController.Position.BASE), 1 = waste (RESPOUNSE)
        mCards = new List<CardModel>[3][];
        mCards[(int)ContainerType.DECK] = NewColumns(2);
        mCards[(int)ContainerType.FOUNDATION] = NewColumns(4);
        mCards[(int)ContainerType.TABLEAU] = NewColumns(kTableauColCount);

        int next = 0;
        List<CardModel>[] tableau = mCards[(int)ContainerType.TABLEAU];
        for (int row = 0; row < kTableauColCount; row++) {
            for (int col = row; col < kTableauColCount; col++) {
                tableau[col].Add(new CardModel(ids[next++], row == col));
            }
        }

        List<CardModel> stock = mCards[(int)ContainerType.DECK][(int)DeckController.Position.BASE];
        while (next < ids.Length) {
            stock.Add(new CardModel(ids[next++]));
        }
    }

    private static List<CardModel>[] NewColumns(int count)
    {
        List<CardModel>[] cols = new List<CardModel>[count];
        for (int i = 0; i < count; i++) {
            cols[i] = new List<CardModel>();
        }
        return cols;
    }
}
