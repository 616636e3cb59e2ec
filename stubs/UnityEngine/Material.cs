// Stand-in for the engine: shaders and materials hold their properties; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>The shader source, for shaders made from text.</summary>
		internal string source = "";

		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		/// <summary>The shader of that name; every name is known to the stand-in.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				found.Add(name, s);
			}
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = Vector2.one;
		/// <summary>The draw order; the shader's geometry queue unless set.</summary>
		public int renderQueue = 2000;

		/// <summary>A material whose shader is compiled from the given source text.</summary>
		public Material(string contents)
		{
			shader = new Shader();
			shader.source = contents;
			int q = contents.IndexOf('"');
			int q2 = q >= 0 ? contents.IndexOf('"', q + 1) : -1;
			shader.name = q2 > q ? contents.Substring(q + 1, q2 - q - 1) : "";
			name = shader.name;
			colors["_Color"] = Color.white;
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
			colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; colors.TryGetValue(propertyName, out c); return c; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; floats.TryGetValue(propertyName, out f); return f; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; textures.TryGetValue(propertyName, out t); return t; }

		/// <summary>True when the property was set or the shader's source names it.</summary>
		public bool HasProperty(string propertyName)
		{
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName)
				|| (shader != null && shader.source.Contains(propertyName));
		}

		/// <summary>Activates a pass for GL drawing; always succeeds.</summary>
		public bool SetPass(int pass) { return true; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			shader = mat.shader;
			colors = new Dictionary<string, Color>(mat.colors);
			floats = new Dictionary<string, float>(mat.floats);
			textures = new Dictionary<string, Texture>(mat.textures);
			mainTextureOffset = mat.mainTextureOffset;
			mainTextureScale = mat.mainTextureScale;
			renderQueue = mat.renderQueue;
		}
	}
}
