using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// Writes the add-in's log lines to EPorto.log in the add-in's folder. Logging never throws:
	/// a line that cannot be written is dropped.
	/// </summary>
	public static class Log
	{
		#region private vars

		private static readonly object padlock = new object();
		private static string logFile;

		#endregion

		#region Methods

		/// <summary>
		/// The first line written after this finds the log file in the add-in's folder.
		/// </summary>
		public static void InitLogging()
		{
			logFile = null;
			Info("Logging started.");
		}

		/// <summary>
		/// Without an argument the name of the calling member is logged.
		/// </summary>
		public static void Info([CallerMemberName] string message = "")
		{
			Write("INFO", message);
		}

		public static void Debug(string message)
		{
			Write("DEBUG", message);
		}

		public static void Warn(string message)
		{
			Write("WARN", message);
		}

		public static void Warn(Exception exception)
		{
			Write("WARN", exception.ToString());
		}

		public static void Error(Exception exception)
		{
			Write("ERROR", exception.ToString());
		}

		public static void Newline()
		{
			Append(Environment.NewLine);
		}

		private static void Write(string level, string message)
		{
			Append(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
		}

		private static void Append(string text)
		{
			try
			{
				lock (padlock)
				{
					File.AppendAllText(logFile ?? (logFile = Path.Combine(FileHelper.GetManifestFolder, "EPorto.log")), text);
				}
			}
			catch (IOException)
			{
				// The log file is locked or the folder cannot be written; the line is dropped.
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		#endregion
	}
}
