namespace solbemex
{
	/// <summary>
	/// One node of an item mesh (ItemInfo.node_list); its fields are not in the sources.
	/// </summary>
	[System.Serializable]
	public class NodeInfo
	{
	}
}
