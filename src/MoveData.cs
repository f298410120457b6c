/// <summary>
/// A move of the run that starts at fromPosition onto the pile of toPosition.
/// </summary>
public class MoveData
{
    public MoveData(CardPosition fromPosition, CardPosition toPosition)
    {
        this.fromPosition = fromPosition;
        this.toPosition = toPosition;
    }

    public CardPosition fromPosition { get; private set; }

    public CardPosition toPosition { get; private set; }

    public override string ToString()
    {
        return fromPosition + " -> " + toPosition;
    }
}
