/*
 * Draws an Element's screen rect as a textured quad in front of that Element's layer camera. The
 * texture, scale, angle and depth setters ignore unchanged values and otherwise call
 * UpdatePosition. UpdatePosition turns the rect and cutoff into world points, places and orients
 * the transform, rebuilds the vertices and reapplies the UVs for the current sprite-sheet frame.
 * Alpha is written into vertex colours. Materials come from a static cache keyed by blend, sorting
 * and texture, each built from generated shader text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[SelectionBase]
public class GUIVisual : MonoBehaviour
{
	/// <summary>
	/// The rect and the layer camera both come from this element, so it must be set before
	/// UpdatePosition runs.
	/// </summary>
	public Element element;
	public int horizontalCount = 1, verticalCount = 1;	
	public Rect rect {get{return element.rect;}}

	public int startFrame;
	public float startAlpha = 1;
	/// <summary>
	/// The default cutoff covers the whole rect and the whole frame cell.
	/// </summary>
	public RectangleCutoff cutoffSettings = new RectangleCutoff(0, 1, 1, 0); 
	public Mirror mirror;
	public ContentStretch stretching;
	public Sorting sorting;
	public BlendType blending;
	
	// SCALE
	float _scale = 1;
	/// <summary>
	/// Scale multiplies the quad's half-extents about its centre, so 2 doubles width and height
	/// without moving it.
	/// </summary>
	public float scale
	{
		get{return _scale;}
		set
		{
			if(_scale != value)
			{
				_scale = value;
				UpdatePosition();
			}
		}
	}
	
	// ALPHA
	float _alpha = -1;
	public float alpha
	{
		get{return _alpha;}
		set
		{
			if(_alpha != value)
			{
				_alpha = value;
				ren.enabled = visible;
				
				// This rewrites every vertex colour using mainColor's rgb with the new alpha, and
				// the renderer is hidden once alpha reaches 0.
				Color[] cols = mesh.colors;
				for(int i = 0; i < cols.Length; i++)
					cols[i] = new Color(mainColor.r, mainColor.g, mainColor.b, _alpha);
				mesh.colors = cols;
			}
		}
	}
	
	// TEXTURE
	public Rect _rect;
	/// <summary>
	/// Assigning the backing field directly skips the setter, so no material or position update
	/// follows.
	/// </summary>
	public Texture2D _texture;
	public Texture2D texture
	{
		get{return _texture;}
		set
		{
			if(_texture != value)
			{
				_texture = value;
				// A null texture hides the renderer and keeps the old material.
				ren.enabled = visible;
				if(_texture != null)
					ren.sharedMaterial = GetMaterial(blending, sorting, _texture);
				
				UpdatePosition();
			}
		}
	}
	/// <summary>
	/// mainColor is read only by the alpha setter, so a change shows after the next alpha change.
	/// </summary>
	public Color mainColor = Color.white;
	
	// ANGLE
	public float _angle;
	public float angle
	{
		get{return _angle;}
		set
		{
			if(_angle != value)
			{
				_angle = value;
				UpdatePosition();
			}
		}
	}
	
	// DEPTH
	public float _depth;
	/// <summary>
	/// Depth is clamped to 0..1 and moves the quad along the camera axis: z is nearClipPlane + 1.1
	/// - depth, so depth 1 sits 0.1 past the near plane and depth 0 sits 1.1 past it.
	/// </summary>
	public float depth
	{
		get{return _depth;}
		set
		{
			if(_depth != Mathf.Clamp01(value))
			{
				_depth = Mathf.Clamp01(value);
				UpdatePosition();
			}
		}
	}
	
	// SHADER
	static Dictionary<KeyValuePair<BlendType, Sorting>, Dictionary<Texture2D, Material>> matSet 
		= new Dictionary<KeyValuePair<BlendType, Sorting>, Dictionary<Texture2D, Material>>();
	
	public enum BlendType
	{
		normal 	 = 0,
		add 	 = 1,
		multiply = 2,
	}
	
	public enum Sorting
	{
		overlay = 0,
		background = 1,
	}
	
	public enum Mirror
	{
		none = 0, mirrorX = 1, mirrorY = 2, mirrorXY = 3,
	}
	
	public enum ContentStretch
	{
		stretch = 0,
		fitWidthLeftAligned = 1,
		fitWidthCenterAligned = 2,
		fitWidthRightAligned = 3,
	}
	
	public enum Align
	{
		left = 0, right = 1,
	}	
	
	public static string GetShader(BlendType type, Sorting sorting)
	{
		// Without an override this is normal alpha blending in the overlay queue.
		string blend = "\t\tBlend SrcAlpha OneMinusSrcAlpha";
		string combine = "\t\tSetTexture [_MainTex]{Combine texture * primary}";
		string subshader = "\t\tTags { \"Queue\"=\"Transparent+100\" \"IgnoreProjector\"=\"True\"  }";
		switch(type)
		{
			case BlendType.normal:
				break;
			case BlendType.add:
				blend = "\t\tBlend One One";
				// Additive blending ignores source alpha, so the combine multiplies the texture by
				// the vertex alpha alone to fade it.
				combine = "\t\tSetTexture [_MainTex]{Combine texture * primary alpha}";
				break;
			case BlendType.multiply:
				blend = "\t\tBlend DstColor Zero ";
				break;
		}
		switch(sorting)
		{
			case Sorting.overlay:
				subshader = "\t\tTags { \"Queue\"=\"Transparent+100\" \"IgnoreProjector\"=\"True\"  }";
				break;
			case Sorting.background:
				// The Geometry queue renders before the transparent overlay queue, so background
				// visuals lie under overlays.
				subshader = "\t\tTags { \"Queue\"=\"Geometry\" \"IgnoreProjector\"=\"True\"  }";
				break;
		}
			
		// This text is passed straight to new Material in GetMaterial, once per cache entry.
		return "Shader \"Hidden/GUIVisual\"" +
		"{" +
		"\tProperties" +
		"\t{" +
		"\t\t_MainTex (\"Base (RGB)\", 2D) = \"white\" {}" +
		"\t}" +
		"\tSubshader" +
		"\t{" +
		
		subshader +
		"\t\tZWrite Off" +
		"\t\tLighting Off" +
		"\t\tColorMask RGB" +
		"\t\tCull Back" +
		blend +
		"\t\tBindChannels" +
		"\t\t{" +
		"\t\t\tBind \"Color\", color" +
		"\t\t\tBind \"Vertex\", vertex" +
		"\t\t\tBind \"TexCoord\", texcoord" +
		"\t\t}" +
		"\t\tPass" +
		"\t\t{" +
		combine +
		"\t\t}" +
		"\t}" +
		"}";	
	}
	
	[System.Serializable]
	public class RectangleCutoff
	{
		/// <summary>
		/// These are fractions of the rect and of the frame cell: left and right across, bottom and
		/// top up.
		/// </summary>
		public float _left, _right = 1, _top = 1, _bottom;
		
		public RectangleCutoff(float l, float r, float t, float b)
		{
			// Field initializers already hold 0, 1, 1 and 0, so the default arguments change
			// nothing and never reach the dirty setter while icon is still unassigned.
			left = l;
			right = r;
			top = t;
			bottom = b;
		}
		
		[HideInInspector]
		public GUIVisual icon; 
		
		public float left
		{
			get{return _left;}
			set
			{
				if(_left != value)
				{
					_left = value;
					dirty = true;
				}
			}
		}
		
		public float right
		{
			get{return _right;}
			set
			{
				if(_right != value)
				{
					_right = value;
					dirty = true;
				}
			}
		}
		
		public float top
		{
			get{return _top;}
			set
			{
				if(_top != value)
				{
					_top = value;
					dirty = true;
				}
			}
		}
		
		public float bottom
		{
			get{return _bottom;}
			set
			{
				if(_bottom != value)
				{
					_bottom = value;
					dirty = true;
				}
			}
		}
		
		/// <summary>
		/// Setting true rebuilds the whole quad through the owning visual, and false does nothing.
		/// </summary>
		[HideInInspector]
		public bool dirty { set{ if(value) icon.UpdatePosition(); } }
		
		public bool isAbnormal
		{
			// A cutoff other than the full 0..1 rectangle.
			get{return !(left == 0 && right == 1 && bottom == 0 && top == 1);}
		}
	}
	
	/// <summary>
	/// The MeshRenderer is added on first use and cached after that.
	/// </summary>
	Renderer ren
	{
		get
		{
			if(_ren == null)
				_ren = gameObject.AddComponent<MeshRenderer>();
			return _ren;
		}
	}
	Renderer _ren;
	
	static Mesh _quad = null;
	public static Mesh quadMesh
	{
		get
		{
			if(_quad == null)
			{
				_quad = new Mesh();
				// Vertices run top-left, top-right, bottom-right, bottom-left, and the corners at
				// x = -1 take u = 1; RotateScaleMesh and SetUV keep this same order.
				_quad.vertices = new Vector3[]{ new Vector3(-1,1,0), new Vector3(1,1,0), new Vector3(1,-1,0), new Vector3(-1,-1,0) };
				_quad.colors = new Color[]{ Color.white, Color.white, Color.white, Color.white };
				_quad.uv = new Vector2[]{ new Vector2(1,1), new Vector2(0,1), new Vector2(0,0), new Vector2(1,0) };
				_quad.triangles = new int[]{ 0,2,1, 0,3,2 };	
				// The one quad is kept across scene loads and used as the source mesh for each
				// visual.
				DontDestroyOnLoad(_quad);
			}
			return _quad;
		}
	}
	
	public bool visible { get { return texture != null && alpha > 0; } }
		
	/// <summary>
	/// Materials are cached per blend type, sorting and texture.
	/// </summary>
	public static Material GetMaterial(BlendType type, Sorting sorting, Texture2D tex)
	{
		// Each blend, sorting and texture combination builds its material once, kept across loads,
		// and nothing here removes entries.
		KeyValuePair<BlendType, Sorting> key = new KeyValuePair<BlendType, Sorting>(type, sorting);
		if(!matSet.ContainsKey(key))
			matSet.Add(key, new Dictionary<Texture2D, Material>());
		Dictionary<Texture2D, Material> sMats = matSet[key];
		
		if(!sMats.ContainsKey(tex))
		{
			Material mat = new Material(GetShader(type, sorting));
			mat.mainTexture = tex;
			DontDestroyOnLoad(mat);
			sMats.Add(tex, mat);
		}
		
		return sMats[tex];
	}
	
	Transform cachedTransform;
	
	void Awake()
	{
		cachedTransform = transform;
		cutoffSettings.icon = this;
		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		filter.mesh = quadMesh;
		// Reading filter.mesh gives this object its own copy of the quad, so vertex, colour and UV
		// changes stay off the shared quadMesh.
		mesh = filter.mesh;
		
		// This reads the serialized field, since setting it in the inspector never ran the setter.
		if(texture != null)
			ren.sharedMaterial = GetMaterial(blending, sorting, texture);
		else
			ren.enabled = false;
		
		mapper = new TextureMapper(horizontalCount, verticalCount);
		// Because _alpha starts at -1, this assignment always differs and writes the vertex
		// colours, even when startAlpha is 1.
		alpha = startAlpha;
		// currentFrame starts at -1, so this always writes UVs; the mapper must already exist.
		SetFrame(startFrame);
	}
	
	/// <summary>
	/// Starting a fade stops any running one, and the new fade begins from the current alpha; the
	/// returned Coroutine can be yielded on.
	/// </summary>
	public Coroutine FadeAlphaTo(float alpha, float duration)
	{
		StopCoroutine("FadeImpl");
		return StartCoroutine("FadeImpl", new FadeData(alpha, duration));		
	}
	
	public struct FadeData
	{
		public float alpha;
		public float duration;
		
		public FadeData(float to, float dur)
		{alpha = to; duration = dur;}
	}
	
	IEnumerator FadeImpl(FadeData f)
	{
		Timer t = new Timer(f.duration);
		float from = alpha;
		while(t)
		{
			// The fade is linear, and the final assignment lands exactly on the target.
			alpha = Mathf.Lerp(from, f.alpha, t.progress);
			yield return null;
		}
		alpha = f.alpha;
	}
	
	Mesh mesh;
	TextureMapper mapper;
	
	/// <summary>
	/// x and y are half-extents in world units; a non-zero angle rotates the corners about the
	/// local z axis, in degrees.
	/// </summary>
	void RotateScaleMesh(float x, float y)
	{
		Vector3[] vertices = new Vector3[]{
			new Vector3(-x, +y, 0),
			new Vector3(+x, +y, 0),
			new Vector3(+x, -y, 0),
			new Vector3(-x, -y, 0)
		};
		
		if(angle != 0)
		{
			Quaternion q = Quaternion.Euler(0, 0, angle);
			for(int i = 0; i < vertices.Length; i++)
				vertices[i] = q * vertices[i];
		}
		
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}
	
	public void UpdatePosition()
	{
		// Nothing is placed until a texture exists, and the texture setter calls this once one is
		// assigned.
		if(texture == null)
			return;
		
		Rect r = rect;
		if(stretching == ContentStretch.fitWidthLeftAligned
		   ||stretching == ContentStretch.fitWidthRightAligned
		   ||stretching == ContentStretch.fitWidthCenterAligned)
		{
			// Fit modes keep the rect height and take the width from the texture's aspect. For a
			// 64x32 texture in a rect 200 high and 300 wide, xsize is 400; right alignment shifts
			// x by -100 and centre alignment by -50.
			float yscale = r.height / texture.height;
			float xsize = texture.width * yscale;
			
			if(stretching == ContentStretch.fitWidthRightAligned)
			{
				r.x += r.width - xsize;
				
			}
			else if(stretching == ContentStretch.fitWidthCenterAligned)
			{
				r.x += (r.width - xsize) * 0.5f;
			}
			r.width = xsize;
		}
		
		Camera cam = element.layer.layerCamera;
		// Screen y is flipped because the rect counts down from the top. With the default cutoff,
		// the two points are opposite corners of the rect, so only their midpoint and spacing
		// matter.
		Vector3 min = cam.ScreenToWorldPoint(new Vector3(r.x+       r.width*cutoffSettings.left,  Screen.height - (r.height*cutoffSettings.bottom + r.y), cam.nearClipPlane+1.1f-depth));
		Vector3 max = cam.ScreenToWorldPoint(new Vector3(r.x+r.width*cutoffSettings.right,       Screen.height - (r.height*cutoffSettings.bottom + r.y + r.height*cutoffSettings.top), cam.nearClipPlane+1.1f-depth));
		Vector3 dist = max - min;
		
		Transform camTrans = cam.transform;	
		cachedTransform.position = (min + max) * 0.5f;
		// The quad faces away from the camera, matching the u flip built into the quad's corner
		// order.
		cachedTransform.forward = -camTrans.forward;
		// Projecting the corner-to-corner vector onto the camera's right and up gives the width
		// and height, halved into half-extents.
		RotateScaleMesh(Vector3.Project(dist, camTrans.right).magnitude * 0.5f * scale,
		                Vector3.Project(dist, camTrans.up).magnitude * 0.5f * scale);
		
		// The UVs follow the cutoff each time, so one set back to the full rectangle shows it all again.
		SetUV(cutoffSettings, currentFrame);
	}
	
	/// <summary>
	/// Mirroring flips a coordinate within 0..1, so 0.25 becomes 0.75.
	/// </summary>
	float MirrorX(float x)
	{return (mirror == Mirror.mirrorX || mirror == Mirror.mirrorXY) ? 1-x : x;}
	
	float MirrorY(float y)
	{return (mirror == Mirror.mirrorY || mirror == Mirror.mirrorXY) ? 1-y : y;}
	
	/// <summary>
	/// The cutoff fractions scale mapper.width and mapper.height and are added to the frame's
	/// offset from mapper.GetOffset, in the same corner order as the vertices.
	/// </summary>
	public void SetUV(RectangleCutoff cutoffSettings, int frame)
	{
		Vector2 offset = mapper.GetOffset(frame);
		mesh.uv = new Vector2[]
		{
			new Vector2(MirrorX(offset.x+ mapper.width*cutoffSettings.right), MirrorY(offset.y + mapper.height*cutoffSettings.top)),
			new Vector2(MirrorX(offset.x+ mapper.width*cutoffSettings.left), MirrorY(offset.y + mapper.height*cutoffSettings.top)),
			new Vector2(MirrorX(offset.x+ mapper.width*cutoffSettings.left), MirrorY(offset.y + mapper.height*cutoffSettings.bottom)),
			new Vector2(MirrorX(offset.x+ mapper.width*cutoffSettings.right), MirrorY(offset.y + mapper.height*cutoffSettings.bottom))
		};
		
		currentFrame = frame;
	}
	
	int currentFrame = -1;
	
	public void SetFrame(int frame)
	{
		if(frame != currentFrame)
		{
			SetUV(cutoffSettings, frame);
		}
	}
	
	public void NextFrame()
	{
		// The frame wraps at the cell count: on a 2x2 sheet, frame 3 goes to 0, and the initial -1
		// goes to 0.
		SetUV(cutoffSettings, (currentFrame+1) % (verticalCount*horizontalCount));
	}

	public static void WriteDigits(GUIVisual[] location, int number)
	{WriteDigits(location, number, true, Align.left);}
	
	public static void WriteDigits(List<GUIVisual> location, int number)
	{WriteDigits(location, number, true, Align.left);}
	
	/// <summary>
	/// Digit index 0 goes to the last slot, and hidden slots get frame 15.
	/// </summary>
	public static void WriteDigits(GUIVisual[] location, int number, bool hideExcessDigits, Align align)
	{
		if(align == Align.right)
		{
			for(int digit = 0; digit < location.Length; digit++)
			{
				int l = location.Length - 1 - digit;
				int frame = (Utils.HasDigit(number, digit) || !hideExcessDigits) ? 
					Utils.GetDigit(number, digit) :
					15;
				location[l].SetFrame(frame);
			}
		}
		else
		{
			// Left alignment counts the positions HasDigit rejects and shifts the shown digits
			// left by that many. With four slots and two rejected positions, digit 0 goes to slot
			// 1, digit 1 to slot 0, and slots 3 and 2 get frame 15 even when hideExcessDigits is
			// false.
			int skipped = 0;
			for(int digit = 0; digit < location.Length; digit++)
			{
				if(!Utils.HasDigit(number, digit)) skipped++;
			}
			for(int digit = 0; digit < location.Length; digit++)
			{
				int l = location.Length - 1 - digit - skipped;
				if(l < 0) break;
				int frame = (Utils.HasDigit(number, digit) || !hideExcessDigits) ? 
					Utils.GetDigit(number, digit) :
					15;
				location[l].SetFrame(frame);
			}
			for(int i = 0; i < skipped; i++)
			{
				int l = location.Length - 1 - i;
				location[l].SetFrame(15);
			}
		}
	}
	
	/// <summary>
	/// Same placement as the array overload, using Count instead of Length.
	/// </summary>
	public static void WriteDigits(List<GUIVisual> location, int number, bool hideExcessDigits, Align align)
	{
		if(align == Align.right)
		{
			for(int digit = 0; digit < location.Count; digit++)
			{
				int l = location.Count - 1 - digit;
				int frame = (Utils.HasDigit(number, digit) || !hideExcessDigits) ? 
					Utils.GetDigit(number, digit) :
					15;
				location[l].SetFrame(frame);
			}
		}
		else
		{
			int skipped = 0;
			for(int digit = 0; digit < location.Count; digit++)
			{
				if(!Utils.HasDigit(number, digit)) skipped++;
			}
			for(int digit = 0; digit < location.Count; digit++)
			{
				int l = location.Count - 1 - digit - skipped;
				if(l < 0) break;
				int frame = (Utils.HasDigit(number, digit) || !hideExcessDigits) ? 
					Utils.GetDigit(number, digit) :
					15;
				location[l].SetFrame(frame);
			}
			for(int i = 0; i < skipped; i++)
			{
				int l = location.Count - 1 - i;
				location[l].SetFrame(15);
			}
		}
	}
}
