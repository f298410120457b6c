/// <summary>
/// The four foundation bases ("cardbase0".."cardbase3"). In left-hand mode they take the side the
/// deck left.
/// </summary>
public class FoundationController : MirroredBasesController
{
}
