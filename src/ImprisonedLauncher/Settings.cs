using System;
using System.IO;
using System.Text.Json;

namespace ImprisonedLauncher;

// Kept in ImprisonedLauncher/settings.json in the user's application-data folder: read at first use, written on every set
public static class Settings
{
	private static readonly string _filePath = Path.Combine(
		Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ImprisonedLauncher", "settings.json");

	private static readonly Values _values = File.Exists(_filePath)
		? JsonSerializer.Deserialize<Values>(File.ReadAllText(_filePath))!
		: new Values();

	public static bool BackgroundMusicEnabled
	{
		get => _values.BackgroundMusicEnabled;
		set { _values.BackgroundMusicEnabled = value; Save(); }
	}

	public static string InstallationPath
	{
		get => _values.InstallationPath;
		set { _values.InstallationPath = value; Save(); }
	}

	public static string UpdateServerUrl
	{
		get => _values.UpdateServerUrl;
		set { _values.UpdateServerUrl = value; Save(); }
	}

	public static string BlogUrl
	{
		get => _values.BlogUrl;
		set { _values.BlogUrl = value; Save(); }
	}

	public static string GameServerHost => _values.GameServerHost;

	public static int GameServerPort
	{
		get => _values.GameServerPort;
		set { _values.GameServerPort = value; Save(); }
	}

	private static void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
		File.WriteAllText(_filePath, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
	}

	private class Values
	{
		public bool BackgroundMusicEnabled { get; set; } = true;
		public string InstallationPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Imprisoned");
		public string UpdateServerUrl { get; set; } = "https://update.launcher-site.example/";
		public string BlogUrl { get; set; } = "https://blog.launcher-site.example/";
		public string GameServerHost { get; set; } = "game.launcher-site.example";
		public int GameServerPort { get; set; } = 7777;
	}
}
