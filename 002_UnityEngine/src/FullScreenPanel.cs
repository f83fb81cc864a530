/*
 * Builds a full-screen panel from the splash screen prefab with depth 5000, and on init puts a
 * loading texture on its "bg" child's RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullScreenPanel : mygui2.SimplePanel
{
    public FullScreenPanel()
        : base("panels/splash_screen_panel")
    {
        _depth = 5000;
    }

    protected override void OnInit()
    {
        var bg = FindChild("bg");
        if (bg != null)
        {
            var img = bg.GetComponent<RawImage>();
            // If the texture asset is missing, Load returns null and the RawImage gets no texture.
            img.texture = Resources.Load("loading/loading_09", typeof(Texture2D)) as Texture2D;
        }
    }
}
