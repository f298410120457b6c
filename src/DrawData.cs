/// <summary>
/// A draw of drawCount cards from the stock; 0 turns the waste back onto the stock.
/// </summary>
public class DrawData
{
    public DrawData(int drawCount)
    {
        this.drawCount = drawCount;
    }

    public int drawCount { get; private set; }

    public override string ToString()
    {
        return "draw " + drawCount;
    }
}
