/// <summary>
/// Mutable box around an object reference, so everyone holding the same box sees later updates.
/// </summary>
public class ObjectHolder
{
	private object obj;

	public ObjectHolder(object obj)
	{
		this.obj = obj;
	}

	public object Obj 
	{ 
		get 
		{ 
			return obj; 
		} 

		set 
		{ 
			obj = value; 
		} 
	}
}
