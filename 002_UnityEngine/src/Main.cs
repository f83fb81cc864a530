/*
 * Entry MonoBehaviour that forwards each Unity lifecycle callback to the matching App.Fire*
 * method, with no logic of its own beyond the GUI switch.
 */
#region using

using System;
using System.IO;
using System.Xml;
using UnityEngine;
using mygui2;

#endregion

class Main : MonoBehaviour
{
	#region attributes

	public GUISkin											skin								= null;
	public bool												DrawGui								= true;

	#endregion

	#region MonoBehaviour Functions

	private void Start()
	{
		Log.LogGameState("Main.Start");

		// InitEngine must run before the platform info request and before any later callback,
		// because App's Fire* methods depend on the config and skin it stores.
		App.InitEngine(this, skin);

        MM.game_loader.StartGetPlatformInfo();

	}

    public void InitJit()
    {
        int[] array = new int[0];
        Array.ConvertAll<int, string>(null, null);
        Array.ConvertAll<long, string>(null, null);
        XmlReader.Create(string.Empty);
    }

	private void Update()
	{
		App.FireUpdate();
	}

	private void FixedUpdate()
	{
		App.FireFixedUpdate();
	}

	private void LateUpdate()
	{
		App.FireLateUpdate();
	}

	private void OnGUI()
	{
		// Turning DrawGui off skips both OnGUI events and also the loading text and version label.
		if (!(this.DrawGui)) {
			return;
		}
		App.FireOnGUI();
	}

	private void OnApplicationQuit()
	{
		App.FireOnApplicationQuit();
	}

	private void OnApplicationFocus(bool has_focus)
	{
		App.FireOnApplicationFocus(has_focus);
	}

	private void OnApplicationPause(bool paused)
	{
		App.FireOnApplicationPause(paused);
	}

	#endregion
}
