/*
 * Draws strings with drop shadows into textures. Awake turns this object into a disabled
 * orthographic camera that sees only the text layer and renders into an off-screen texture, with
 * one foreground GUIText and a fixed set of shadow GUIText children. The GetText overloads fill
 * any arguments they leave out from the public fields and return a cached texture, calling
 * CreateText on the first request for a combination. CreateText sets up the GUITexts, renders the
 * camera once, and copies the area the text covers into a new Texture2D.
 */
using UnityEngine;

public class TextGenerator : MonoBehaviour {
	GUIText foreground;
	GUIText[] dropshadows;

	public LayerMask textRenderLayer;
	public Font font;
	public Vector2[] offsets;

	public Color foregroundColor = Color.white;
	public Color dropshadowColor = Color.black;
	public int textureWidth = 1024;
	public int textureHeight = 128;
	public int fontSize = 22;
	public int dropShadowCount = 8;
	System.Collections.Generic.Dictionary<string, Texture2D> textures = new System.Collections.Generic.Dictionary<string, Texture2D>();

	Camera cam;

	void Awake() {
		transform.parent = null;
		transform.position = Vector3.up;
		transform.rotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		// The layer and the culling mask both come from textRenderLayer, so the camera sees only
		// these GUITexts.
		gameObject.layer = textRenderLayer.ToLayerNumber();

		cam = gameObject.AddComponent<Camera>();
		cam.isOrthoGraphic = true;
		cam.clearFlags = CameraClearFlags.SolidColor;
		// A clear background leaves the texture transparent outside the glyphs.
		cam.backgroundColor = Color.clear;
		cam.cullingMask = textRenderLayer;
		gameObject.AddComponent<GUILayer>();

		// textureWidth, textureHeight and dropShadowCount are read only in Awake, so changing them
		// afterwards does not resize the target or the shadow pool.
		cam.targetTexture = new RenderTexture(textureWidth, textureHeight, 16);

		foreground = gameObject.AddComponent<GUIText>();
		dropshadows = new GUIText[dropShadowCount];
		for (int i = 0; i < dropShadowCount; i++) {
			GameObject go = new GameObject("dropshadow " + i);
			go.layer = textRenderLayer.ToLayerNumber();
			go.transform.parent = transform;
			// A lower z than the foreground makes GUILayer draw each shadow behind the text.
			go.transform.position = Vector3.up + Vector3.forward * -0.1f;
			dropshadows[i] = go.AddComponent<GUIText>();
		}

		// While disabled, the camera renders only when CreateText calls Render.
		cam.enabled = false;
	}

	public void SetFont(Font newFont) {
		this.font = newFont;
	}

	void SetFont(Font f, ref GUIText gt) {
		gt.font = f;
	}

	public Texture2D GetText(string text) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}

	public Texture2D GetText(string text, int fontSize) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}

	public Texture2D GetText(string text, int fontSize, params Vector2[] offsets) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}

	public Texture2D GetText(string text, int fontSize, Color foreground, params Vector2[] offsets) {
		return GetText(text, font, fontSize, foreground, dropshadowColor, offsets);
	}

	public Texture2D GetText(string text, Font font, int fontSize, Color foregroundColor, Color shadowColor, params Vector2[] offsets) {
		// The cache is keyed by the text and every setting it is drawn with, so a later call with
		// the same string but a different size, font, colour or offsets makes its own texture.
		string key = text + "\0" + (font != null ? font.GetInstanceID() : 0) + "\0" + fontSize + "\0" + foregroundColor + "\0" + shadowColor;
		// Offsets are appended in order, so the same offsets given in another order form a
		// different key.
		foreach (Vector2 o in offsets) key += "\0" + o.x + "," + o.y;
		if (!textures.ContainsKey(key)) {
			textures.Add(key, CreateText(text, font, fontSize, foregroundColor, shadowColor, offsets));
		}
		return textures[key];
	}

	Texture2D CreateText(string text, Font font, int fontSize, Color foregroundColor, Color shadowColor, params Vector2[] offsets) {
		SetFont(font, ref foreground);
		foreground.material.color = foregroundColor;
		foreground.fontSize = fontSize;
		foreground.text = text;

		for (int i = 0; i < dropshadows.Length; i++) {
			GUIText g = dropshadows[i];
			g.fontSize = fontSize;
			g.text = text;
			g.font = font;
			// Only the first offsets.Length shadows are drawn and the rest turn clear. With two
			// offsets and eight shadows, shadows 2 to 7 add nothing and keep whatever pixelOffset
			// an earlier call left them.
			if(i < offsets.Length) {
				g.pixelOffset = offsets[i];
				g.material.color = shadowColor;
			}
			else {
				g.material.color = Color.clear;
			}
		}

		// The read area starts as the foreground's screen rectangle and grows to enclose each
		// shadow in use, so offset shadows are not cut off.
		Rect r = foreground.GetScreenRect(cam);
		for (int i = 0; i < offsets.Length && i < dropshadows.Length; i++) {
			r = Utils.Merge(r, dropshadows[i].GetScreenRect(cam));
		}
		
		base.camera.Render();
		RenderTexture.active = cam.targetTexture;

		Texture2D bg = new Texture2D( (int)r.width, (int)r.height, TextureFormat.ARGB32, false );
		bg.wrapMode = TextureWrapMode.Clamp;
		// Reads from the top because GUIText y's start from the top of the screen.
		if (Application.platform == RuntimePlatform.OSXDashboardPlayer || 
		    Application.platform == RuntimePlatform.OSXEditor ||
		    Application.platform == RuntimePlatform.OSXPlayer ||
		    Application.platform == RuntimePlatform.OSXWebPlayer) {
			r.y = RenderTexture.active.height - r.height;
		}
		else {
			// Off OSX the copy starts at the origin, the top there, and takes the text's size.
			r = new Rect(0,0,r.width,r.height);
		}
		// The read rectangle is as wide as the texture it is read into.
		r.width = bg.width;
		bg.ReadPixels( r, 0, 0, false);
		// Apply uploads the read pixels without building mipmaps.
		bg.Apply(false);

		// Clearing the active render texture sends later rendering back to the screen.
		RenderTexture.active = null;
		return bg;
	}
}
