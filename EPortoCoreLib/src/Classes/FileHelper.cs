using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The add-in's folders under the user's application data, and the XML files kept there.
	/// </summary>
	public static class FileHelper
	{
		#region Properties

		/// <summary>
		/// The add-in's data folder, created on first use.
		/// </summary>
		public static string GetManifestFolder
		{
			get
			{
				string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sample Carrier Ltd", "EPorto");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		/// <summary>
		/// The stamp images bought at checkout.
		/// </summary>
		public static string FrankingsFolder
		{
			get
			{
				string folder = Path.Combine(GetManifestFolder, "Frankings");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Deletes the stamp images from before today.
		/// </summary>
		public static void RemoveStaleFrankings()
		{
			foreach (string file in Directory.GetFiles(FrankingsFolder))
			{
				if (File.GetLastWriteTime(file) < DateTime.Today)
				{
					Log.Info("Removing stale franking " + file);
					File.Delete(file);
				}
			}
		}

		/// <summary>
		/// Deletes the folder's XML files that no longer load.
		/// </summary>
		public static void RemoveStaleFiles(string folder)
		{
			foreach (string file in Directory.GetFiles(folder, "*.xml"))
			{
				try
				{
					new XmlDocument().Load(file);
				}
				catch (XmlException ex)
				{
					Log.Warn("Removing wrong formatted file " + file + ": " + ex.Message);
					File.Delete(file);
				}
			}
		}

		/// <summary>
		/// A file that does not exist yet gives a new T.
		/// </summary>
		public static T LoadXml<T>(string fileName) where T : new()
		{
			string path = Path.Combine(GetManifestFolder, fileName);
			if (!File.Exists(path))
			{
				return new T();
			}
			using (FileStream stream = File.OpenRead(path))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
			}
		}

		public static void SaveXml<T>(string fileName, T value)
		{
			using (FileStream stream = File.Create(Path.Combine(GetManifestFolder, fileName)))
			{
				new XmlSerializer(typeof(T)).Serialize(stream, value);
			}
		}

		#endregion
	}
}
