using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ImprisonedLauncher;

public static class BinariesDownloader
{
	public const string GameExecutable = "Imprisoned.exe";
	private const string LauncherExecutable = "ImprisonedLauncher.exe";
	private const double BytesPerMegabyte = 1024.0 * 1024.0;

	private static readonly HttpClient _httpClient = new HttpClient();
	private static readonly string _clientTempFilePath = Path.Combine(Path.GetTempPath(), "Imprisoned_client.zip");
	private static readonly string _launcherTempFilePath = Path.Combine(Path.GetTempPath(), "Imprisoned_" + LauncherExecutable);
	private static string _downloadedGameVersion = "";

	private static string InstallLocation => Installation.GetRegistryValue("InstallLocation") ?? "";

	public static async Task<string> GetLastLauncherVersionFromServer()
	{
		return (await _httpClient.GetStringAsync(Settings.UpdateServerUrl + "launcher/version.txt")).Trim();
	}

	public static async Task<string> GetLastGameVersionFromServer()
	{
		return (await _httpClient.GetStringAsync(Settings.UpdateServerUrl + "game/version.txt")).Trim();
	}

	public static async Task<string> GetReleaseNotesFromServer()
	{
		return await _httpClient.GetStringAsync(Settings.UpdateServerUrl + "game/release_notes.txt");
	}

	public static async Task<ulong> GetLastGameBytesSizeFromServer()
	{
		// Only the headers are read
		using HttpResponseMessage response = await _httpClient.GetAsync(Settings.UpdateServerUrl + "game/client.zip",
			HttpCompletionOption.ResponseHeadersRead);
		response.EnsureSuccessStatusCode();
		return (ulong)response.Content.Headers.ContentLength!.Value;
	}

	public static string? GetClientInstalledVersion()
	{
		return Installation.GetRegistryValue("Version");
	}

	public static bool GameBinaryExistAtRegistryKeyPath()
	{
		return File.Exists(Path.Combine(InstallLocation, GameExecutable));
	}

	public static bool LauncherBinaryExistAtRegistryKeyPath()
	{
		return File.Exists(Path.Combine(InstallLocation, LauncherExecutable));
	}

	public static async Task DownloadLastClient(ProgressBar progressBar, TextBlock progressLabel, CancellationToken cancellationToken)
	{
		_downloadedGameVersion = await GetLastGameVersionFromServer();
		await DownloadFile("game/client.zip", _clientTempFilePath, progressBar, progressLabel, cancellationToken);
	}

	public static async Task DownloadLastLauncher(ProgressBar progressBar, TextBlock progressLabel, CancellationToken cancellationToken)
	{
		await DownloadFile("launcher/" + LauncherExecutable, _launcherTempFilePath, progressBar, progressLabel, cancellationToken);
	}

	public static async Task ExtractFile(ProgressBar progressBar, TextBlock progressLabel)
	{
		using (ZipArchive archive = ZipFile.OpenRead(_clientTempFilePath))
		{
			for (int i = 0; i < archive.Entries.Count; i++)
			{
				ZipArchiveEntry entry = archive.Entries[i];
				string destination = Path.Combine(Settings.InstallationPath, entry.FullName);
				await Task.Run(() =>
				{
					Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
					if (entry.Name != "") entry.ExtractToFile(destination, true);
				});
				progressBar.Value = (i + 1) * 100.0 / archive.Entries.Count;
				progressLabel.Text = $"{i + 1} / {archive.Entries.Count}";
			}
		}

		Installation.SetRegistryValue("Version", _downloadedGameVersion);
	}

	public static async Task CleanTempFilePath()
	{
		await Task.Run(() =>
		{
			File.Delete(_clientTempFilePath);
			File.Delete(_launcherTempFilePath);
		});
	}

	public static bool RunClient()
	{
		try
		{
			Process.Start(new ProcessStartInfo
			{
				FileName = Path.Combine(InstallLocation, GameExecutable),
				WorkingDirectory = InstallLocation
			});
			return true;
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message, Application.Current.Resources["Error"] as string, MessageBoxButton.OK,
				MessageBoxImage.Error);
			return false;
		}
	}

	public static async Task CopyLauncherFromTempToInstallPath()
	{
		string destination = Path.Combine(InstallLocation, LauncherExecutable);
		await Task.Run(() => File.Copy(_launcherTempFilePath, destination, true));
	}

	public static Task DownloadLastLauncherFromWebsite()
	{
		Process.Start(new ProcessStartInfo
		{
			FileName = "https://blog.launcher-site.example/",
			UseShellExecute = true
		});
		return Task.CompletedTask;
	}

	private static async Task DownloadFile(string serverPath, string filePath, ProgressBar progressBar,
		TextBlock progressLabel, CancellationToken cancellationToken)
	{
		using HttpResponseMessage response = await _httpClient.GetAsync(Settings.UpdateServerUrl + serverPath,
			HttpCompletionOption.ResponseHeadersRead, cancellationToken);
		response.EnsureSuccessStatusCode();
		double totalMegabytes = (response.Content.Headers.ContentLength ?? 0) / BytesPerMegabyte;
		await using Stream source = await response.Content.ReadAsStreamAsync(cancellationToken);
		await using FileStream destination = File.Create(filePath);
		byte[] buffer = new byte[81920];
		int read;
		while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
		{
			await destination.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
			double downloadedMegabytes = destination.Length / BytesPerMegabyte;
			progressBar.Value = totalMegabytes > 0 ? downloadedMegabytes / totalMegabytes * 100 : 0;
			progressLabel.Text = $"{downloadedMegabytes:0.0} / {totalMegabytes:0.0} MB";
		}
	}
}
