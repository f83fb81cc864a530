// Stand-in for the Unity player: loads the scene (one GameObject with Main, Config and DefaultSdk), runs the
// frame loop at Application.targetFrameRate, prints the screen as text and takes `click …`/`quit` on stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
	public class Options
	{
		public string DataPath, ResourcesPath, PlatformUrl, PlatformUrl2, ReportUrl;
		public bool Editor;
		public int Frames;
	}

	public static Options Parse(string[] args)
	{
		var o = new Options { PlatformUrl = "http://127.0.0.1:8081/platform.json", ReportUrl = "" };
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
				case "--data": o.DataPath = args[++i]; break;
				case "--editor": o.Editor = true; break;
				case "--frames": o.Frames = int.Parse(args[++i]); break;
				case "--platform-url": o.PlatformUrl = args[++i]; break;
				case "--platform-url2": o.PlatformUrl2 = args[++i]; break;
				case "--report-url": o.ReportUrl = args[++i]; break;
				case "--workdir": Directory.SetCurrentDirectory(args[++i]); break;
				default: throw new ArgumentException("unknown argument: " + args[i]);
			}
		}
		o.DataPath = o.DataPath ?? Directory.CreateTempSubdirectory("player-").FullName;
		o.ResourcesPath = FindResources();
		return o;
	}

	// The game's Resources folder, searched upward from the working folder and from the program's folder.
	static string FindResources()
	{
		foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }) {
			for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
				var path = Path.Combine(dir.FullName, "002_UnityEngine", "Resources");
				if (Directory.Exists(path)) return path;
			}
		}
		throw new DirectoryNotFoundException("002_UnityEngine/Resources");
	}

	/// <summary>Resets the engine and builds the scene's one GameObject, its fields set as the scene would.</summary>
	public static GameObject LoadScene(Options o)
	{
		EngineHost.Reset(o.DataPath, o.ResourcesPath, o.Editor);
		var go = new GameObject("Main");
		var main = go.AddComponent(Type.GetType("Main, Game", true));
		var skin = ScriptableObject.CreateInstance<GUISkin>();
		skin.font = new Font("Arial");
		skin.label = new GUIStyle();
		main.GetType().GetField("skin").SetValue(main, skin);
		go.AddComponent<Config>();
		var sdk = go.AddComponent<DefaultSdk>();
		sdk.platform_url = o.PlatformUrl;
		sdk.platform_url2 = o.PlatformUrl2;
		sdk.report_url = o.ReportUrl;
		return go;
	}

	/// <summary>What the screen shows: the IMGUI items of the last OnGUI pass, then the shown panels with their texts.</summary>
	public static string ScreenText()
	{
		var sb = new StringBuilder();
		GuiItem last = null;
		foreach (var item in EngineHost.LastGui) {
			// A label drawn again over the same rect with the same text (a drop shadow) shows once.
			if (last != null && last.Kind == item.Kind && last.Text == item.Text && last.Rect.Equals(item.Rect)) continue;
			last = item;
			sb.Append(item.Kind == "Label" ? "label" : item.Kind == "Button" ? "[button]" : item.Value ? "[x]" : "[ ]");
			sb.Append(' ').AppendLine(item.Text);
		}
		foreach (var info in mygui2.UIChain.PanelList ?? new List<mygui2.PanelInfo>()) {
			if (info.go == null || !info.go.activeInHierarchy) continue;
			sb.Append("panel ").AppendLine(info.panel.GetType().Name);
			foreach (var text in info.go.GetComponentsInChildren<Text>())
				sb.Append("  ").Append(text.gameObject.GetPath()).Append(": ").AppendLine(text.text);
			foreach (var button in info.go.GetComponentsInChildren<Button>())
				sb.Append("  [button] ").AppendLine(button.gameObject.GetPath());
		}
		return sb.ToString();
	}

	/// <summary>`click X`: the IMGUI button or toggle labelled X, else the active UI object whose path ends with X (a click at its centre: whatever lies on top there gets it).</summary>
	public static bool Click(string target)
	{
		if (EngineHost.LastGui.Any(i => i.Kind != "Label" && i.Text == target)) {
			EngineHost.QueueGuiClick(target);
			return true;
		}
		var go = EngineHost.SceneRoots.SelectMany(r => r.GetComponentsInChildren<Transform>())
			.Select(t => t.gameObject)
			.FirstOrDefault(g => ("/" + g.GetPath()).EndsWith("/" + target));
		if (go == null || EventSystem.current == null) return false;
		return EventSystem.current.Click(go) != null;
	}

	public static int Main(string[] args)
	{
		var o = Parse(args);
		Console.WriteLine("persistentDataPath: " + o.DataPath);
		LoadScene(o);
		var input = new BlockingCollection<string>();
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line.Trim()); }) { IsBackground = true }.Start();

		string shown = null;
		var clock = System.Diagnostics.Stopwatch.StartNew();
		float last = 0;
		for (int frame = 1; o.Frames <= 0 || frame <= o.Frames; frame++) {
			float now = (float)clock.Elapsed.TotalSeconds;
			EngineHost.RunFrame(frame == 1 ? 0 : now - last);
			last = now;
			if (frame == 1 && EngineHost.Exceptions.Count > 0) {
				Console.Error.WriteLine("Main.Start failed: " + EngineHost.Exceptions[0]);
				return 1;
			}
			string screen = ScreenText();
			if (screen != shown) {
				Console.WriteLine("--- screen (frame " + frame + ") ---");
				Console.Write(screen);
				shown = screen;
			}
			while (input.TryTake(out var cmd)) {
				if (cmd == "quit") return 0;
				if (cmd.StartsWith("click ") && !Click(cmd.Substring(6).Trim()))
					Console.WriteLine("nothing to click: " + cmd.Substring(6).Trim());
			}
			int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
			int wait = (int)(frame * 1000.0 / fps - clock.Elapsed.TotalMilliseconds);
			if (wait > 0) Thread.Sleep(wait);
		}
		return 0;
	}
}
