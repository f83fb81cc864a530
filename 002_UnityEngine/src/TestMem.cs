/*
 * Loads a texture from an asset bundle and unloads the bundle while keeping the texture. It then
 * reloads the bundle, destroys the old texture and loads the texture again, logging the objects at
 * each stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMem : MonoBehaviour {
	// Use this for initialization
	void Start () {
        StartCoroutine(TestDestroy());
	}

    IEnumerator TestDestroy()
    {
        string path = "file:///F:/svnproj/mobile_mmo/res_url/share_assetbundles/android/";
        string url = path + "images/boxs.ab";
        WWW www = new WWW( url );
        yield return www;
        AssetBundle ab = www.assetBundle;
        Texture2D tex = ab.LoadAsset("bg_box01_x") as Texture2D;
        // DontSave includes DontUnloadUnusedAsset, so this texture survives unused-asset cleanup
        // and has to be destroyed explicitly.
        tex.hideFlags = HideFlags.DontSave;
        Log.LogInfo("load, www:{0}, ab:{1}, tex:{2}", www, ab, tex);

        ab.Unload( false );
        www.Dispose();
        Log.LogInfo("unload www & ab, www:{0}, ab:{1}, tex:{2}", www, ab, tex );

        www = new WWW( url );
        yield return www;
        ab = www.assetBundle;
        // The second argument set to true allows destroying an asset-backed object, which
        // DestroyImmediate otherwise refuses.
        GameObject.DestroyImmediate(tex, true);
        Log.LogInfo("load2, www:{0}, ab:{1}", www, ab );
        tex = ab.LoadAsset("bg_box01_x") as Texture2D;
        Log.LogInfo("get tex, tex:{0}", tex );
        ab.Unload( false );
        www.Dispose();
    }
}
