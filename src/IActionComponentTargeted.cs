/// An action that works on one component.
public interface IActionComponentTargeted<T>
{
	T targetComponent {get;set;}
}
