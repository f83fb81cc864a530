/*
 * Creates and caches the shared UI materials and textures, then hands them out through read-only
 * properties. A static constructor calls LoadShaders before any member is first used.
 * CreateMaterial builds each material from a shader found by name, and some materials are then
 * adjusted with a keyword or a property.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public static class GraphicAssets
    {
        private static Material s_DefaultUI;
        private static Material s_GrayUI;
        private static Material s_DoubleUI;
        private static Material s_BackgroundUI;
        private static Material s_UVAnim;
        private static Texture2D s_WhiteTexture;
        private static Texture2D s_EmptyTexture;


        public static FindShaderHandler FindShaderFunc;


        static GraphicAssets()
        {
            LoadShaders();
        }


        public static void LoadShaders()
        {
            s_DefaultUI = CreateMaterial("UI/Default", "UI Default");
            s_GrayUI = CreateMaterial("UI/Default", "UI Gray");
            // The gray material uses the same shader as the default one and differs only by the
            // GRAY keyword.
            s_GrayUI.EnableKeyword("GRAY");
            s_DoubleUI = CreateMaterial("UI/Default", "UI Double");
            // Setting _Culling to CullMode.Off makes this material draw both faces.
            s_DoubleUI.SetFloat("_Culling", (float)UnityEngine.Rendering.CullMode.Off);
            s_BackgroundUI = CreateMaterial("Unlit/Texture-Color", "Background UI");
            s_UVAnim = CreateMaterial("UI/UV Anim", "UV Anim");
            s_WhiteTexture = Texture2D.whiteTexture;
            // Color.clear is transparent black, so this 1x1 texture draws nothing visible.
            s_EmptyTexture = CreateTextureUnit(Color.clear);

            // These global values reach every shader that reads these names, unless a material
            // overrides them.
            Shader.SetGlobalFloat("_UI_UVAnim_SpeedX", -10.0f);
            Shader.SetGlobalFloat("_UI_UVAnim_TilingX", 2.0f);
        }


        public static Material defaultGraphicMaterial { get { return s_DefaultUI; } }
        public static Material grayGraphicMaterial { get { return s_GrayUI; } }
        public static Material doubleGraphicMaterial { get { return s_DoubleUI; } }
        public static Material backgroundGraphicMaterial { get { return s_BackgroundUI; } }
        public static Material uvAnim { get { return s_UVAnim; } }
        public static Texture2D whiteTexture { get { return s_WhiteTexture; } }
        public static Texture2D emptyTexture { get { return s_EmptyTexture; } }


        private static Material CreateMaterial(string sdr_name, string mat_name)
        {
            Shader shader = Shader.Find(sdr_name);
            Material mat = new Material(shader);
            mat.name = mat_name;
            // DontSave keeps the material out of saved scenes and out of unused-asset unloading.
            mat.hideFlags = HideFlags.DontSave;
            return mat;
        }


        private static Texture2D CreateTextureUnit(Color color)
        {
            Texture2D tex_w = Texture2D.whiteTexture;
            // The format is copied from the built-in white texture, and false turns off mipmaps.
            // Apply, after SetPixel, uploads the change to the GPU.
            Texture2D tex = new Texture2D(1, 1, tex_w.format, false);
            tex.SetPixel(0, 0, color);
            tex.Apply();
            tex.hideFlags = HideFlags.DontSave;
            return tex;
        }
    }
}
