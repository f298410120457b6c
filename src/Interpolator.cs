/// <summary>
/// Gives the value between from and to at fraction t (0..1) of an action's time.
/// </summary>
public delegate T Interpolator<T>(T from, T to, float t);
