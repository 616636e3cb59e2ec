using UnityEngine;

/// <summary>
/// Owns an orthographic camera whose depth sets the draw order between layers.
/// </summary>
public class Layer : MonoBehaviour
{
	public string layerName;
	public int depth;
	public Camera layerCamera;
	
	public void Initialize(string name, int d)
	{
		depth = d;
		layerName = name;
		layerCamera = gameObject.AddComponent<Camera>();
		layerCamera.isOrthoGraphic = true;
		layerCamera.orthographicSize = 100f;
		layerCamera.depth = (float)depth;
	}
	
	public static Layer Create(string name, int d)
	{
		GameObject go = new GameObject("Layer Camera - " + name);
		// Kept with the loader on _Init, so every later scene draws through the loaded layout.
		DontDestroyOnLoad(go);
		Layer l = go.AddComponent<Layer>();
		l.Initialize(name, d);
		return l;
	}
}
