using System.Collections.Generic;

/// <summary>
/// A list whose Array is a snapshot copy, so items may leave or join the list while a caller walks
/// the array (TaskRunner's tasks remove themselves when they end).
/// </summary>
public class ArrayListT<T> : List<T>
{
	public T[] Array
	{
		get { return ToArray(); }
	}
}
