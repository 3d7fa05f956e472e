// Stand-in for the Xam.Plugins.Settings 2.x package (namespaces Plugin.Settings and
// Plugin.Settings.Abstractions): the generic GetValueOrDefault/AddOrUpdateValue API that
// ValtaNex's Helpers/Settings.cs calls. Values live in a JSON file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		T GetValueOrDefault<T>(string key, T defaultValue);
		bool AddOrUpdateValue<T>(string key, T value);
	}
}

namespace Plugin.Settings
{
	using Plugin.Settings.Abstractions;

	public static class CrossSettings
	{
		static readonly ISettings current = new FileSettings();

		public static ISettings Current => current;
	}

	/// <summary>
	/// Keeps every value in settings.json under Environment.SpecialFolder.Personal. The file is read on
	/// every get and rewritten on every update; one lock guards both. On Linux, .NET 8 and later map
	/// Personal to $HOME/Documents and give "" while it is missing, so the folder is created, as the
	/// app's files folder always exists on Android.
	/// </summary>
	class FileSettings : ISettings
	{
		static readonly object padlock = new object();

		static string FilePath =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "settings.json");

		public T GetValueOrDefault<T>(string key, T defaultValue)
		{
			lock (padlock)
			{
				if (!Load().TryGetValue(key, out JsonElement value))
					return defaultValue;
				try
				{
					return value.Deserialize<T>();
				}
				catch (Exception e) when (e is JsonException || e is NotSupportedException || e is InvalidOperationException)
				{
					// A value stored with another type reads as missing.
					return defaultValue;
				}
			}
		}

		public bool AddOrUpdateValue<T>(string key, T value)
		{
			lock (padlock)
			{
				var values = Load();
				// A null value removes the key, so the next get gives the caller's default.
				if (value == null)
					values.Remove(key);
				else
					values[key] = JsonSerializer.SerializeToElement(value);
				Save(values);
				return true;
			}
		}

		static Dictionary<string, JsonElement> Load()
		{
			var path = FilePath;
			if (!File.Exists(path))
				return new Dictionary<string, JsonElement>();
			try
			{
				return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
					?? new Dictionary<string, JsonElement>();
			}
			catch (JsonException)
			{
				// An unreadable file counts as empty; the next update rewrites it.
				return new Dictionary<string, JsonElement>();
			}
		}

		static void Save(Dictionary<string, JsonElement> values)
		{
			var path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			var temp = path + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(temp, path, true);
		}
	}
}
