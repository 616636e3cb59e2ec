// Stand-in for the engine: a text file of the build, made by the host from a string.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string _text;

		public TextAsset(string text) { _text = text; }

		public string text { get { return _text; } }
	}
}
