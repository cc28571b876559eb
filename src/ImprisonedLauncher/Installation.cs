using System;
using System.IO;
using Microsoft.Win32;

namespace ImprisonedLauncher;

public static class Installation
{
	private const string RegistryKeyPath = @"SOFTWARE\Imprisoned";

	public static void AddClientAtRegistry()
	{
		SetRegistryValue("InstallLocation", Settings.InstallationPath);
	}

	public static bool IsClientAtRegistry()
	{
		using RegistryKey? key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath);
		return key != null;
	}

	public static string? GetRegistryValue(string name)
	{
		using RegistryKey? key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath);
		return key?.GetValue(name) as string;
	}

	public static void SetRegistryValue(string name, string value)
	{
		using RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryKeyPath);
		key.SetValue(name, value);
	}

	public static char GetDiskLetterFromPath(Uri path)
	{
		return char.ToUpperInvariant(path.LocalPath[0]);
	}

	public static ulong GetAvailableBytesInDisk(char diskLetter)
	{
		return (ulong)new DriveInfo(diskLetter.ToString()).AvailableFreeSpace;
	}

	// An internet shortcut: a plain text file that Windows opens like a .lnk
	public static void CreateDesktopShortcut()
	{
		string gamePath = Path.Combine(Settings.InstallationPath, BinariesDownloader.GameExecutable);
		File.WriteAllText(
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Imprisoned.url"),
			$"[InternetShortcut]\r\nURL={new Uri(gamePath).AbsoluteUri}\r\nWorkingDirectory={Settings.InstallationPath}\r\nIconFile={gamePath}\r\nIconIndex=0\r\n");
	}
}
