/// An action that finishes in a given time, with the interpolation it uses.
public interface IActionFiniteTime<T>
{
	float duration {get;set;}
	Interpolator<T> interpolator {get;set;}
}
