/// <summary>
/// A pile on the board: pile kind and column.
/// </summary>
public struct ColumnPosition
{
    public ContainerType containerType;
    public int col;

    public ColumnPosition(ContainerType containerType, int col)
    {
        this.containerType = containerType;
        this.col = col;
    }

    /// <summary>
    /// The row is dropped, so every card of a pile maps to the same value: TABLEAU[2][0] and
    /// TABLEAU[2][5] both become TABLEAU[2].
    /// </summary>
    public ColumnPosition(CardPosition position) : this(position.containerType, position.col)
    {
    }

    public static bool operator ==(ColumnPosition a, ColumnPosition b)
    {
        return a.containerType == b.containerType && a.col == b.col;
    }

    public static bool operator !=(ColumnPosition a, ColumnPosition b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is ColumnPosition && this == (ColumnPosition)obj;
    }

    public override int GetHashCode()
    {
        // For example, TABLEAU (2) in column 3 hashes to 2 * 31 + 3 = 65. The hashes stay distinct
        // while col is below 31.
        return (int)containerType * 31 + col;
    }

    public override string ToString()
    {
        return string.Format("{0}[{1}]", containerType, col);
    }
}
