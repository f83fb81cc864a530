using System.Collections.Generic;

/// <summary>
/// Named in-memory blobs (the loaded GameBase.dll and its optional symbols).
/// </summary>
public class DataFile
{
	private Dictionary<string, byte[]> _data = new Dictionary<string, byte[]>();

	public void AddData(string name, byte[] data)
	{
		_data[name] = data;
	}

	// Null when name was never added.
	public byte[] GetData(string name)
	{
		byte[] data;
		_data.TryGetValue(name, out data);
		return data;
	}
}
