/*
 * Exercises the utility classes and developer scripts through EngineHost, which each test resets
 * to fresh folders before building GameObjects and stepping frames with RunFrame. Coroutines are
 * driven by hand through Run, and the bundle test polls captured console output frame by frame.
 * Both have a ten-second limit, so a stalled load fails instead of hanging. Every file the code
 * under test reads or writes lives in a temporary directory. Shared static state is put back in
 * finally blocks: event handlers, held keys, the working directory and console output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

// The utility and developer-test files of 002_UnityEngine/src: DynArray, ScreenUtils, ObjRefBehaviour, RenderTextureCache,
// VersionSync, test (projected shadow), TestMem and TestLoadScriptObject (asset bundles).
public class ToolsTests
{
	[Fact]
	public void DynArrayGrowsToAPowerOfTwoKeepingItsItems()
	{
		var arr = new DynArray<int>();
		Assert.Equal(32, arr.MaxLength);
		arr.Array[0] = 7;
		var old = arr.Array;
		// Asking for 33 items rounds the capacity up to the next power of two, 64.
		arr.Grow(33);
		Assert.Equal(64, arr.MaxLength);
		Assert.Equal(7, arr.Array[0]);
		arr.Array[1] = 5;
		// Writing to the new array leaves the old one untouched, so Grow allocated a fresh array
		// and copied the items into it.
		Assert.Equal(0, old[1]);
		// A request below the current capacity never shrinks the array.
		arr.Grow(10);
		Assert.Equal(64, arr.MaxLength);
	}

	[Fact]
	public void OptimizeResolutionBringsAWideScreenDownTo1920WideAndLeavesASmallerOne()
	{
		EngineHost.Reset(Path.GetTempPath(), null, false, 2560, 1440);
		// 2560x1440 scales by 0.75 to 1920x1080, which keeps the 16:9 shape; the 1280-wide screen
		// below is already narrower than 1920 and stays as it is.
		ScreenUtils.OptimizeResolution();
		Assert.Equal((1920, 1080), (Screen.width, Screen.height));
		EngineHost.Reset(Path.GetTempPath(), null, false, 1280, 720);
		ScreenUtils.OptimizeResolution();
		Assert.Equal((1280, 720), (Screen.width, Screen.height));
	}

	[Fact]
	public void ObjRefBehaviourHoldsReferencesAndFindsTheFirstOfAType()
	{
		EngineHost.Reset(Path.GetTempPath(), Path.GetTempPath(), false);
		var go = new GameObject("holder");
		var refs = go.AddComponent<ObjRefBehaviour>();
		refs.AddRef("a");
		refs.AddRef("a");
		refs.AddRef(null);
		refs.AddRef(5);
		// A repeated reference and a null are both skipped, and insertion order is kept.
		Assert.Equal(new object[] { "a", 5 }, refs.GetList());
		Assert.Equal("a", ObjRefBehaviour.GetRef<string>(go));
		Assert.Null(ObjRefBehaviour.GetRef<List<int>>(go));
		// A GameObject with no ObjRefBehaviour yields null, just like one whose references contain
		// no item of the requested type.
		Assert.Null(ObjRefBehaviour.GetRef<string>(new GameObject("none")));
	}

	[Fact]
	public void RenderTextureCacheReusesByKeyAndDestroysAfterThreeSeconds()
	{
		EngineHost.Reset(Path.GetTempPath(), Path.GetTempPath(), false);
		EngineHost.RunFrame(100); // past any expiry scan of an earlier test
		RenderTextureCache.Update();
		var a = RenderTextureCache.GetTemporary(256, 256, 24, RenderTextureFormat.ARGB32);
		RenderTextureCache.ReleaseTemporary(a);
		// The depth buffer is part of the cache key, so a 16-bit request does not reuse the
		// released 24-bit texture.
		Assert.NotSame(a, RenderTextureCache.GetTemporary(256, 256, 16, RenderTextureFormat.ARGB32));
		Assert.Same(a, RenderTextureCache.GetTemporary(256, 256, 24, RenderTextureFormat.ARGB32));

		RenderTextureCache.ReleaseTemporary(a);
		EngineHost.RunFrame(3.5f);
		RenderTextureCache.Update();
		EngineHost.RunFrame(0); // the destroy happens at the frame's end
		// Unity objects convert to false once destroyed, which proves the expiry scan removed the
		// texture.
		Assert.False(a);
		Assert.NotSame(a, RenderTextureCache.GetTemporary(256, 256, 24, RenderTextureFormat.ARGB32));
	}

	static void Run(IEnumerator e)
	{
		// Guards against an enumerator that never finishes. The one-millisecond sleep gives
		// background loads time to progress between steps.
		var until = DateTime.Now.AddSeconds(10);
		while (e.MoveNext()) { Assert.True(DateTime.Now < until); System.Threading.Thread.Sleep(1); }
	}

	[Fact]
	public void VersionSyncReadsTheRemoteTableOverWWWLoaderAndKeepsTheLocalFile()
	{
		var dir = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(dir, "remote.txt"), "dll=4\nres=9\n");
		var local = Path.Combine(dir, "local.txt");
		File.WriteAllText(local, "dll=3\n");
		var vs = new VersionSync();

		Run(vs.LoadRemote("file://" + Path.Combine(dir, "remote.txt"), "base_"));
		vs.LoadLocal(local);
		vs.SetLocalVersion("res", "7");

		Assert.False(vs.HasError);
		// Every remote key is stored with the prefix passed to LoadRemote, so the bare name is not
		// found.
		Assert.Equal("4", vs.GetRemoteVersion("base_dll"));
		Assert.Null(vs.GetRemoteVersion("dll"));
		Assert.Equal("3", vs.GetLocalVersion("dll"));
		// SetLocalVersion rewrites the local file with the existing entries plus the new one.
		Assert.Equal(new Dictionary<string, string> { { "dll", "3" }, { "res", "7" } }, TextParser.ParseIni(File.ReadAllText(local)));

		var failed = new VersionSync();
		Run(failed.LoadRemote("file://" + Path.Combine(dir, "missing.txt"), ""));
		Assert.True(failed.HasError);
		// After a failed load the remote table stays null, so a lookup throws rather than
		// returning null.
		Assert.Throws<NullReferenceException>(() => failed.GetRemoteVersion("dll"));
		failed.LoadLocal(Path.Combine(dir, "new.txt"));
		// A local file that does not exist gives an empty table.
		Assert.Null(failed.GetLocalVersion("dll"));
	}

	// x, y, z, w of M * (p, 1).
	static float[] Clip(Matrix4x4 m, Vector3 p)
	{
		// Dividing x, y and z by w gives normalized device coordinates, as the asserts below do.
		return new[] {
			m.m00 * p.x + m.m01 * p.y + m.m02 * p.z + m.m03, m.m10 * p.x + m.m11 * p.y + m.m12 * p.z + m.m13,
			m.m20 * p.x + m.m21 * p.y + m.m22 * p.z + m.m23, m.m30 * p.x + m.m31 * p.y + m.m32 * p.z + m.m33 };
	}

	[Fact]
	public void ProjectedShadowTestFeedsTheProjectorCamera1sMatrixAndTexture()
	{
		var dir = Directory.CreateTempSubdirectory().FullName;
		EngineHost.Reset(dir, Path.Combine(dir, "Resources"), false);
		Directory.CreateDirectory(Path.Combine(dir, "StreamingAssets"));
		var main = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
		main.nearClipPlane = 0.5f; main.farClipPlane = 50; main.fieldOfView = 40;
		var cam1 = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
		// With camera1 at height 10 looking straight down, its near plane lies at y = 9 and its
		// far plane at y = -91.
		cam1.nearClipPlane = 1; cam1.farClipPlane = 101;
		cam1.transform.position = new Vector3(0, 10, 0);
		float s = (float)Math.Sin(Math.PI / 4), c = (float)Math.Cos(Math.PI / 4);
		cam1.transform.rotation = new Quaternion(s, 0, 0, c); // 90 degrees about x: looking down
		var renders = new List<scenario.CameraAlphaEffect>();
		Action<scenario.CameraAlphaEffect> h = renders.Add;
		scenario.CameraAlphaEffect.OnPostRenderEvent += h;
		var proj = new GameObject("GameObject", typeof(Projector)).GetComponent<Projector>();
		proj.material = new Material(Shader.Find("projector"));
		var hero = new GameObject("hero");
		var t = new GameObject("shadow test").AddComponent<test>();
		t.CharactorList = new List<Transform> { hero.transform };
		try
		{
			cam1.gameObject.AddComponent<scenario.CameraAlphaEffect>();
			EngineHost.RunFrame(0.1f);
			EngineHost.HoldKey(KeyCode.A, true);
			EngineHost.RunFrame(0.1f);
		}
		finally
		{
			EngineHost.HoldKey(KeyCode.A, false);
			scenario.CameraAlphaEffect.OnPostRenderEvent -= h;
		}

		Assert.Empty(EngineHost.Exceptions);
		// The projector takes its clip planes and field of view from the main camera, not from
		// camera1.
		Assert.Equal((0.5f, 50f, 40f), (proj.nearClipPlane, proj.farClipPlane, proj.fieldOfView));
		// The script disables camera1 and renders it itself, so each of the two frames adds
		// exactly one post-render event.
		Assert.False(cam1.enabled);
		Assert.Equal(2, renders.Count); // rendered by the script only, once a frame
		var rt = cam1.targetTexture;
		Assert.Equal((1024, 1024), (rt.width, rt.height));
		// The same render texture camera1 draws into is bound to the projector material.
		Assert.Same(rt, proj.material.GetTexture("_ShadowTex"));
		// The point straight below camera1 lands in the middle of its image; its near and far planes map to -1 and 1.
		var m = proj.material.GetMatrix("ShadowMatrix");
		var mid = Clip(m, new Vector3(0, 0, 0));
		Assert.Equal(0, mid[0] / mid[3], 4);
		Assert.Equal(0, mid[1] / mid[3], 4);
		var near = Clip(m, new Vector3(0, 9, 0));
		var far = Clip(m, new Vector3(0, -91, 0));
		Assert.Equal(-1, near[2] / near[3], 3);
		Assert.Equal(1, far[2] / far[3], 3);
		var png = File.ReadAllBytes(Path.Combine(dir, "StreamingAssets", "11.png"));
		Assert.Equal(new byte[] { 0, 0, 4, 0, 0, 0, 4, 0 }, png.Skip(16).Take(8));
	}

	static void Bundle(string file, params (string name, byte[] data)[] entries)
	{
		// Each entry is written as a named file inside a zip archive created at the given path.
		using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
			foreach (var e in entries)
				using (var s = zip.CreateEntry(e.name).Open()) s.Write(e.data, 0, e.data.Length);
	}

	[Fact]
	public void BundleTestScriptsLoadUnloadAndListTheirBundles()
	{
		var dir = Directory.CreateTempSubdirectory().FullName;
		var cwd = Directory.GetCurrentDirectory();
		var console = Console.Out;
		var log = new StringWriter();
		try
		{
			// The scripts' Windows paths (F:...) are plain relative names here.
			Directory.SetCurrentDirectory(dir);
			var png = new Texture2D(2, 3).EncodeToPNG();
			Bundle(@"F:\svnproj\mobile_mmo\res_url\share_assetbundles\android\images\boxs.ab", ("bg_box01_x.png", png));
			Bundle(@"F:\vs\luoqi_art2\partical\Assets\skillconfig.ab", ("main.txt", new byte[] { 65 }), ("a.png", png), ("b.txt", new byte[0]));
			// Reset comes after the bundles are written, with dir as both roots, so the scripts
			// find the files relative to the working directory.
			EngineHost.Reset(dir, dir, false);
			Log.Enable = true; // a started App may have turned info lines off
			Console.SetOut(log);
			new GameObject("mem").AddComponent<TestMem>();
			new GameObject("load").AddComponent<TestLoadScriptObject>();
			var until = DateTime.Now.AddSeconds(10);
			// Waits until both scripts have logged their final lines; the assert message carries
			// the log so a timeout shows how far they got.
			while (!log.ToString().Contains("get tex") || !log.ToString().Contains("~~"))
			{
				Assert.True(DateTime.Now < until, log.ToString());
				EngineHost.RunFrame(0.01f);
				System.Threading.Thread.Sleep(1);
			}
		}
		finally
		{
			// Restoring the console and working directory here keeps later tests from writing into
			// this log or resolving paths against the deleted folder.
			Console.SetOut(console);
			Directory.SetCurrentDirectory(cwd);
		}

		Assert.Empty(EngineHost.Exceptions);
		var lines = log.ToString().Split('\n');
		// The info-level lines come from TestMem, and the texture appears again after the unload.
		var mem = lines.Where(l => l.Contains("[I]")).ToList();
		Assert.Equal(4, mem.Count);
		Assert.Contains("tex:bg_box01_x (UnityEngine.Texture2D)", mem[0]);
		Assert.Contains("unload www & ab", mem[1]);
		Assert.Contains("tex:bg_box01_x (UnityEngine.Texture2D)", mem[3]);
		// The prefix up to the first "] " is dropped from each error-level line, and the rest is
		// compared in order.
		var dump = lines.Where(l => l.Contains("[E]")).Select(l => l.Substring(l.IndexOf("] ") + 2).Trim()).ToList();
		Assert.Equal(new[] { "UnityEngine.TextAsset", "UnityEngine.TextAsset", "3~~" }, dump);
	}
}
