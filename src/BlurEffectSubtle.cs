using UnityEngine;

/// <summary>
/// Camera image effect that lays a blurred copy of the picture over it. power blends from the
/// sharp picture (0) to the fully blurred one (1).
/// </summary>
public class BlurEffectSubtle : MonoBehaviour
{
	/// <summary>
	/// Blur passes; each pass samples blurSpread further out than the one before.
	/// </summary>
	public int iterations = 3;
	public float blurSpread = 0.6f;
	public float power = 1;
	
	private Material material;
	
	void Awake()
	{
		// Found by name, since the effect is added from code (ResultScreen) with no inspector
		// reference. Pass 0 blurs by four taps at _Offset texels; pass 1 blends _BlurTex over the
		// source by _Power.
		material = new Material(Shader.Find("Hidden/BlurEffectSubtle"));
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Blurring at a quarter of the size widens the blur and saves fill rate.
		RenderTexture buffer = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0);
		RenderTexture buffer2 = RenderTexture.GetTemporary(source.width / 4, source.height / 4, 0);
		
		material.SetFloat("_Offset", 1);
		Graphics.Blit(source, buffer, material, 0);
		
		for(int i = 0; i < iterations; i++)
		{
			material.SetFloat("_Offset", 0.5f + i * blurSpread);
			Graphics.Blit(buffer, buffer2, material, 0);
			RenderTexture swap = buffer;
			buffer = buffer2;
			buffer2 = swap;
		}
		
		material.SetTexture("_BlurTex", buffer);
		material.SetFloat("_Power", power);
		Graphics.Blit(source, destination, material, 1);
		
		RenderTexture.ReleaseTemporary(buffer);
		RenderTexture.ReleaseTemporary(buffer2);
	}
}
