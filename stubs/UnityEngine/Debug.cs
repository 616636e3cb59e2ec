// Stand-in for the engine: the log. Each line goes to standard output at once and into Host.log.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			System.Console.Out.WriteLine(line);
			Host.log.Add(line);
		}
	}
}
