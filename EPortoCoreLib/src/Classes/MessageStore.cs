using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The texts shown to the user, read from the embedded resource of KEY=text lines; "\n" in a
	/// text is a line break.
	/// </summary>
	public class MessageStore
	{
		private readonly Dictionary<string, string> messages = new Dictionary<string, string>();

		public MessageStore()
		{
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EPortoCoreLib.Messages.txt"))
			using (StreamReader reader = new StreamReader(stream))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int separator = line.IndexOf('=');
					if (separator > 0)
					{
						messages[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
					}
				}
			}
		}

		/// <summary>
		/// An unknown key is logged and given back as it is.
		/// </summary>
		public string Get(string key)
		{
			string message;
			if (messages.TryGetValue(key, out message))
			{
				return message;
			}
			Log.Warn("Message not found: " + key);
			return key;
		}
	}
}
