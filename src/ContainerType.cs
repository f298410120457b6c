/// <summary>
/// The three kinds of piles on the board. The order matters: GameView indexes its piles and the
/// scene roots "Deck", "Foundation" and "Tableau" by this value.
/// </summary>
public enum ContainerType
{
    DECK,
    FOUNDATION,
    TABLEAU
}
