// Stand-in for the downloaded game plug-in: the loader creates BaseMain and calls Start.
using System;

public class BaseMain : IGamePlugin
{
	public void Start()
	{
		Console.WriteLine("GameBase: BaseMain.Start");
	}
}
