/// <summary>
/// Mutable holder for two values of independent types, set by the constructor.
/// </summary>
public class Pair<T1, T2>
{
	public T1 first;
	public T2 second;

	public Pair(T1 first_init, T2 second_init)
	{
		first = first_init;
		second = second_init;
	}
}
