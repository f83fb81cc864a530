/*
 * Holds one GameLoaderControl instance, created with the class, in a static field that the rest of
 * the program can reach.
 */
using UnityEngine;

public class MM
{
	public static GameLoaderControl game_loader = new GameLoaderControl();
}
