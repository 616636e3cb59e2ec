// Stand-in for the engine: assets loaded by name, from Host.resources as the host filled it.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			Object o;
			return Host.resources.TryGetValue(path, out o) ? o : null;
		}
	}
}
