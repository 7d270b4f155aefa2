/// <summary>
/// Factory base: each subclass builds a T for a given U container.
/// </summary>
public abstract class DataBase<T, U>
{
	public abstract T Create(U container);
}
