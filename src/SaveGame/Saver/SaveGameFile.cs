using System.IO;
using UnityEngine;
using ObnoNex.RewardsSystem;

namespace SaveGame.Saver
{
	/// <summary>
	/// The local copy of the save game: one file under Application.persistentDataPath, encrypted
	/// with the framework's Encrypter (through ExternalDataController). A plain file, as older
	/// versions left it, is read as it is.
	/// </summary>
	public static class SaveGameFile
	{
		public const string FILE_NAME = "SaveGame.dat";

		public static string DirectoryPath
		{
			get { return Application.persistentDataPath + "/SaveGame/"; }
		}

		public static bool Exists()
		{
			return File.Exists(DirectoryPath + FILE_NAME);
		}

		/// <summary>
		/// The saved text, or null when there is no save (an unreadable file gives empty).
		/// </summary>
		public static string Load()
		{
			if (!Exists())
				return null;

			return ExternalDataController.LoadDataInPath(DirectoryPath, FILE_NAME, true);
		}

		public static void Save(string content)
		{
			ExternalDataController.SaveDataInPath(DirectoryPath, FILE_NAME, content, true);
		}
	}
}
