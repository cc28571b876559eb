using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using ImprisonedLauncher.Servers;
using Xunit;

namespace ImprisonedLauncher.Tests;

// Starts the stand-in servers once, in a home folder of its own whose settings.json points the launcher at them
public class StandInFixture
{
	public static readonly string DataPath = Path.Combine(AppContext.BaseDirectory, "data");
	public readonly string SettingsPath;

	public StandInFixture()
	{
		string home = Directory.CreateTempSubdirectory().FullName;
		Environment.SetEnvironmentVariable("HOME", home);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
		Directory.CreateDirectory(Path.Combine(home, "Desktop"));
		SettingsPath = Path.Combine(home, ".config", "ImprisonedLauncher", "settings.json");
		Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
		File.WriteAllText(SettingsPath, StandInServers.Start(FreePort(), FreePort()));
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}

public class LauncherTests : IClassFixture<StandInFixture>
{
	private readonly StandInFixture _fixture;
	private static string NothingListeningUrl => $"http://127.0.0.1:{StandInFixture.FreePort()}/";

	public LauncherTests(StandInFixture fixture)
	{
		_fixture = fixture;
	}

	[Fact]
	public async Task BlogPostsAreTheNewestInPlainText()
	{
		List<PostEntry> posts = await Wordpress.GetLastPosts(5);

		Assert.Equal(new[] { "Post 6", "Post 5", "Post 4", "Post 3", "Post 2" }, posts.Select(post => post.Title));
		Assert.Equal(new PostEntry("Post 6", "News & notes of day 6.",
			"https://blog.launcher-site.example/images/post-6.png", "https://blog.launcher-site.example/post-6/"), posts[0]);
		Assert.Equal("", posts[1].ImageHeader);

		string blogUrl = Settings.BlogUrl;
		Settings.BlogUrl = NothingListeningUrl;
		try
		{
			Assert.Empty(await Wordpress.GetLastPosts(5));
		}
		finally
		{
			Settings.BlogUrl = blogUrl;
		}
	}

	[Fact]
	public async Task UpdateCheckReadsTheUpdateServer()
	{
		Assert.True(await Checker.IsUpdateServerUp());
		Assert.Equal("1.0.0", await BinariesDownloader.GetLastLauncherVersionFromServer());
		Assert.Equal("1.1.0", await BinariesDownloader.GetLastGameVersionFromServer());
		ulong zipLength = (ulong)new FileInfo(Path.Combine(StandInFixture.DataPath, "update", "game", "client.zip")).Length;
		Assert.Equal(zipLength, await BinariesDownloader.GetLastGameBytesSizeFromServer());

		string updateServerUrl = Settings.UpdateServerUrl;
		Settings.UpdateServerUrl = NothingListeningUrl;
		try
		{
			Assert.False(await Checker.IsUpdateServerUp());
		}
		finally
		{
			Settings.UpdateServerUrl = updateServerUrl;
		}
	}

	[Fact]
	public async Task GameServerStatusFollowsTheGameServer()
	{
		Assert.True(await Checker.IsGameServerUp());

		int gameServerPort = Settings.GameServerPort;
		Settings.GameServerPort = StandInFixture.FreePort();
		try
		{
			Assert.False(await Checker.IsGameServerUp());
		}
		finally
		{
			Settings.GameServerPort = gameServerPort;
		}
	}

	[Fact]
	public void InstallFindsTheDiskAndMakesTheShortcut()
	{
		Assert.Equal('D', Installation.GetDiskLetterFromPath(new Uri(@"D:\Games\Imprisoned")));

		string installationPath = Directory.CreateTempSubdirectory().FullName;
		Settings.InstallationPath = installationPath;
		Installation.CreateDesktopShortcut();

		string shortcut = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Imprisoned.url"));
		Assert.Contains($"URL={new Uri(Path.Combine(installationPath, "Imprisoned.exe")).AbsoluteUri}\r\n", shortcut);
	}

	[Fact]
	public async Task PatchNotesComeFromTheUpdateServer()
	{
		Assert.Equal(File.ReadAllText(Path.Combine(StandInFixture.DataPath, "update", "game", "release_notes.txt")),
			await BinariesDownloader.GetReleaseNotesFromServer());
	}

	[Fact]
	public void SettingIsWrittenToSettingsJson()
	{
		Settings.BackgroundMusicEnabled = false;

		using JsonDocument settings = JsonDocument.Parse(File.ReadAllText(_fixture.SettingsPath));
		Assert.False(settings.RootElement.GetProperty("BackgroundMusicEnabled").GetBoolean());
	}
}
