/// <summary>
/// A slot on the board: pile kind, column and row (row 0 is the bottom of the pile).
/// </summary>
public struct CardPosition
{
    public ContainerType containerType;
    public int col;
    public int row;

    public CardPosition(ContainerType containerType, int col, int row)
    {
        this.containerType = containerType;
        this.col = col;
        this.row = row;
    }

    public static bool operator ==(CardPosition a, CardPosition b)
    {
        return a.containerType == b.containerType && a.col == b.col && a.row == b.row;
    }

    public static bool operator !=(CardPosition a, CardPosition b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is CardPosition && this == (CardPosition)obj;
    }

    public override int GetHashCode()
    {
        return ((int)containerType * 31 + col) * 256 + row;
    }

    public override string ToString()
    {
        return string.Format("{0}[{1}][{2}]", containerType, col, row);
    }
}
