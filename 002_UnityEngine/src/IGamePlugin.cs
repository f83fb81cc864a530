/// <summary>
/// Entry point of the downloaded GameBase.dll (its class BaseMain). It lives in this assembly,
/// which the plug-in references.
/// </summary>
public interface IGamePlugin
{
	void Start();
}
