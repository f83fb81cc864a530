/*
 * Loads an asset bundle from a local file URL through WWW, then logs the type of its "main" asset,
 * the type of its mainAsset and its asset count.
 */
using UnityEngine;
using System.Collections;

public class TestLoadScriptObject : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
        StartCoroutine(LoadAb());
	}

    IEnumerator LoadAb ()
    {
        string url = "file:///F:\\vs\\luoqi_art2\\partical\\Assets\\" + "skillconfig.ab";
        WWW _www = new WWW(url);
        yield return _www;
        if (_www.assetBundle.LoadAsset("main") != null)
        {
            Log.LogError(_www.assetBundle.LoadAsset("main").GetType().ToString());
        }
        if (_www.assetBundle.mainAsset != null)
        {
            Log.LogError(_www.assetBundle.mainAsset.GetType().ToString());
        }
        if (_www.assetBundle.LoadAllAssets() != null)
        {
            Log.LogError(_www.assetBundle.LoadAllAssets().Length + "~~");
        }
        // Unload(false) frees the bundle but keeps the assets already loaded from it. Disposing
        // the WWW afterwards releases the download.
        _www.assetBundle.Unload(false);
        _www.Dispose();
        


    }

    // Update is called once per frame
    void Update () {
		
	}

  

}
