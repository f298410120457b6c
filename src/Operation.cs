/// <summary>
/// One step of play, kept in the undo history and produced by the hint and collect generators.
/// The data is a MoveData for CONCAT and CONCAT_REVEAL, and a DrawData for DRAW.
/// </summary>
public class Operation
{
    public enum Type
    {
        CONCAT,
        CONCAT_REVEAL,
        DRAW
    }

    public Operation(Type type, object data)
    {
        this.type = type;
        this.data = data;
    }

    public Type type { get; private set; }

    public object data { get; private set; }

    public override string ToString()
    {
        return type + " " + data;
    }
}
