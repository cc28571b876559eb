using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace ImprisonedLauncher;

public static class Checker
{
	private static readonly TimeSpan _timeout = TimeSpan.FromSeconds(5);
	private static readonly HttpClient _httpClient = new HttpClient { Timeout = _timeout };

	// x64, x86 or arm64, as the Visual C++ runtime names them
	private static string Architecture => RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

	public static async Task<bool> IsUpdateServerUp()
	{
		try
		{
			using HttpResponseMessage response = await _httpClient.GetAsync(Settings.UpdateServerUrl + "launcher/version.txt");
			return response.IsSuccessStatusCode;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static async Task<bool> IsGameServerUp()
	{
		try
		{
			using TcpClient client = new TcpClient();
			using CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(_timeout);
			await client.ConnectAsync(Settings.GameServerHost, Settings.GameServerPort, cancellationTokenSource.Token);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static bool IsVCppRuntimeInstalled()
	{
		// The runtime's installer writes its key in the 32-bit view of the registry
		using RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
		using RegistryKey? key = baseKey.OpenSubKey($@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\{Architecture}");
		return key?.GetValue("Installed") is int installed && installed == 1;
	}

	public static string? GetVCppInstallerURL()
	{
		return Architecture is "x64" or "x86" or "arm64" ? $"https://aka.ms/vs/17/release/vc_redist.{Architecture}.exe" : null;
	}
}
