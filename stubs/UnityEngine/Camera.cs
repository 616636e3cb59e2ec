// Stand-in for the engine: cameras hold their view and do the projection maths; nothing is rendered.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		/// <summary>The viewport on screen, normalized.</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The camera being rendered, set only during Render.</summary>
		public static Camera current { get; private set; }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }

		/// <summary>The viewport in pixels: into the target texture, else the screen.</summary>
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
			set
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		/// <summary>Half the view's height at distance z.</summary>
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = HalfHeight(local.z);
			return new Vector3(local.x / (hh * aspect) * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
		}

		/// <summary>The world point at pixel (x, y) of the screen, p.z in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			float vx = (p.x - r.x) / r.width, vy = (p.y - r.y) / r.height;
			float hh = HalfHeight(p.z);
			Vector3 local = new Vector3((vx * 2f - 1f) * hh * aspect, (vy * 2f - 1f) * hh, p.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>Renders the camera once: it is current while its object gets OnPreRender and
		/// OnPostRender; nothing is drawn.</summary>
		public void Render()
		{
			Camera before = current;
			current = this;
			gameObject.SendMessage("OnPreRender", null, SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage("OnPostRender", null, SendMessageOptions.DontRequireReceiver);
			current = before;
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	/// <summary>Marks a camera as drawing GUI elements.</summary>
	public class GUILayer : Behaviour
	{
	}

	/// <summary>A text drawn on screen at its transform's viewport position; holds state only.</summary>
	public class GUIText : Behaviour
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public Vector2 pixelOffset;
		Material _material;

		public Material material
		{
			get { if (_material == null) _material = new Material(Shader.Find("GUI/Text Shader")); return _material; }
			set { _material = value; }
		}

		/// <summary>The rect the text covers on the camera's screen (bottom-left origin), measured with
		/// the fixed-width metrics of GUIStyle.</summary>
		public Rect GetScreenRect(Camera camera)
		{
			Rect p = camera != null ? camera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
			Vector3 v = transform.position;
			float w = GUIStyle.TextWidth(text, fontSize);
			float h = (text.Length > 0 ? text.Split('\n').Length : 0) * Mathf.Round(GUIStyle.PixelSize(fontSize) * 1.25f);
			return new Rect(p.x + v.x * p.width + pixelOffset.x, p.y + v.y * p.height + pixelOffset.y - h, w, h);
		}
	}
}
