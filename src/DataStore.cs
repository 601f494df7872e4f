/*
 * Saves objects as JSON text and loads them back. Save serializes with JsonFx, creates the target
 * folder if needed and writes the file. Load reads either through Unity's Resources system or
 * straight from disk. Both methods treat a path whose directory equals resourcesPath in a special
 * way: Save gives such a file a .txt extension, and Load fetches it with Resources.Load.
 */
using System.IO;
using UnityEngine;

using JsonFx.Json;

using Debug = DebugTools.Debugger;
using LogColor = DebugTools.LogColor;
using LogStyle = DebugTools.LogStyle;

public class DataStore 
{
	public static string persistentDataPath 
	{
		get { return Application.persistentDataPath; }
	}
	public static string resourcesPath 
	{
		get { return "Assets/Data/Resources"; }
	}

	public static void Save<T>(T _objectToStore, string _path)
	{
		
		if (Path.GetDirectoryName(_path) == resourcesPath)
		{
			_path = Path.ChangeExtension(_path, "txt");
		}
		
		DirectoryInfo _dataDirectory = new DirectoryInfo(Path.GetDirectoryName(_path)+"/");
		
		if (!_dataDirectory.Exists)
		{
			_dataDirectory.Create();
		}
		
		using(TextWriter _writer = File.CreateText(_path))
		{
			_writer.Write(JsonWriter.Serialize(_objectToStore));
		}
	}

	public static T Load<T>(string _path)
	{
		if(Path.GetDirectoryName(_path) == resourcesPath)
		{
			// Resources.Load is given only the file name with no folder or extension, so
			// "Assets/Data/Resources/levels.json" is looked up as "levels".
			_path = Path.GetFileNameWithoutExtension(_path);
			TextAsset _file = (TextAsset)Resources.Load(_path, typeof(TextAsset));
			
			if (_file != null)
			{
    			return JsonReader.Deserialize<T>(_file.text);
			}
		}
		else 
		{
			FileInfo _file = new FileInfo(_path);
			
			if (_file.Exists)
			{
				using (TextReader _reader = new StreamReader(_path))
				{
					return JsonReader.Deserialize<T>(_reader.ReadToEnd());
				}
			}
		}
		
		// A missing asset or file gives default(T), which is null for a class.
		return default(T);
	}
}
