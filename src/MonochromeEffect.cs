using UnityEngine;

/// <summary>
/// Camera image effect that renders the picture in grey, used to dim the game while paused. It
/// starts switched off.
/// </summary>
public class MonochromeEffect : MonoBehaviour
{
	public Shader shader;
	private Material material;
	
	void Awake()
	{
		material = new Material(shader);
		enabled = false;
	}
	
	public void SwitchOn()
	{
		enabled = true;
	}
	
	public void SwitchOff()
	{
		enabled = false;
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}
}
