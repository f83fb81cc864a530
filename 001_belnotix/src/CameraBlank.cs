/*
 * Applies a full-screen image effect: Start looks up a shader by name, and OnRenderImage passes
 * grayScaleAmount to a hidden material built lazily from that shader and blits through it, or
 * copies the frame unchanged if the shader was not found.
 */
using UnityEngine;
public class CameraBlank : MonoBehaviour
{

	private Shader curShader;
	private Material curMaterial;
	public float grayScaleAmount = 1.0f;
	public Material material
	{
		get
		{
			if (curMaterial == null)
			{
				curMaterial = new Material(curShader);
				curMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return curMaterial;
		}
	}

	#region monobehaviour Functions
	void Start()
	{
		curShader = Shader.Find("Custom/imageTest");
	}

	void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{
		if (curShader != null)
		{
			material.SetFloat("_LuminosityAmount", grayScaleAmount);
			Graphics.Blit(sourceTexture, destTexture, material);
		}
		else
		{
			Graphics.Blit(sourceTexture, destTexture);
		}
	}

	void Update()
	{
		grayScaleAmount = Mathf.Clamp(grayScaleAmount, 0.0f, 1.0f);
	}

	void OnDisable()
	{
		if (curMaterial)
		{
			DestroyImmediate(curMaterial);
		}
	}
	#endregion

	#region checkIsSupport()
	public static bool CheckIsSupport()
	{
		var shader = Shader.Find("Custom/imageTest");
		// Returns false only when image effects are unsupported or the shader exists but is
		// unsupported, so a missing shader still yields true.
		if (SystemInfo.supportsImageEffects == false || (shader != null && shader.isSupported == false))
		{
			return false;
		}

		return true;
	}
	#endregion
}
