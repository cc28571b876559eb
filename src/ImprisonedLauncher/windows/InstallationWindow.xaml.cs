using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ookii.Dialogs.Wpf;

namespace ImprisonedLauncher.windows;

public partial class InstallationWindow
{
	private event OnInstallDelegate OnClosedInstallationWindow;

	public delegate void OnInstallDelegate(bool bInstall, bool bCreateShortcut);

	public InstallationWindow(OnInstallDelegate onClosedInstallationWindow)
	{
		OnClosedInstallationWindow = onClosedInstallationWindow;
		InitializeComponent();
	}

	private void InstallationWindow_OnLoaded(object sender, RoutedEventArgs e)
	{
		FillLauncherVersion();
		// The task is discarded, so the space check and server query finish after the window has
		// already appeared; failures are handled inside FillPaths.
		_ = FillPaths();
	}

	private void InstallationWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
	{
		//Drag window by mouse event
		if (IsLoaded && IsActive && Mouse.LeftButton == MouseButtonState.Pressed)
		{
			DragMove();
		}
	}

	private void InstallationWindow_ButtonClicked(object sender, RoutedEventArgs e)
	{
		Close();
		OnClosedInstallationWindow(false, false);
	}

	private void InstallationWindow_Ok(object sender, MouseButtonEventArgs e)
	{
		// The label text is stored again so that Settings holds the path shown when the user
		// confirms.
		Settings.InstallationPath = InstallationPathLabel.Text;
		Close();
		OnClosedInstallationWindow(true, DesktopShortcutCheckbox.IsChecked.GetValueOrDefault());
	}

	private void InstallationWindow_Cancel(object sender, MouseButtonEventArgs e)
	{
		Close();
		OnClosedInstallationWindow(false, false);
	}

	private async void InstallationWindow_PathClicked(object sender, MouseButtonEventArgs e)
	{
		var dialog = new VistaFolderBrowserDialog { UseDescriptionForTitle = true, ShowNewFolderButton = true };

		if (dialog.ShowDialog(this).GetValueOrDefault())
		{
			Settings.InstallationPath = dialog.SelectedPath;
			await FillPaths();
		}
	}

	private void FillLauncherVersion()
	{
		CopyrightLabel.Text = CopyrightLabel.Text.Replace("#", App.GetBuildVersion());
	}

	private async Task FillPaths()
	{
		InstallationPathLabel.Text = Settings.InstallationPath;
		// Text of length zero or one skips the space check, leaving the labels and button as they
		// were.
		if (InstallationPathLabel.Text.Length > 1)
		{
			try
			{
				char diskLetter = Installation.GetDiskLetterFromPath(new Uri(InstallationPathLabel.Text));		
				ulong bytesAvailable = Installation.GetAvailableBytesInDisk(diskLetter);

				// Dividing by 1024^3 turns bytes into binary gigabytes, e.g. 5368709120 bytes
				// gives 5.0.
				const double byte_to_gigabytes = 1024.0 * 1024.0 * 1024.0;
				double gigaBytesAvailable = bytesAvailable / byte_to_gigabytes;
				ulong requiredBytes = await BinariesDownloader.GetLastGameBytesSizeFromServer();
				double gigaBytesRequired = requiredBytes / byte_to_gigabytes;

				if (gigaBytesAvailable >= gigaBytesRequired)
				{
					SpaceAvailableLabel.Visibility = Visibility.Visible;
					SpaceRequiredLabel.Visibility = Visibility.Visible;
					NotEnoughSpaceLabel.Visibility = Visibility.Collapsed;

					InstallButton.IsEnabled = true;

					SpaceAvailableLabel.Text = ((string)Application.Current.Resources["SpaceAvailable"]).Replace("#", $"{gigaBytesAvailable:#.0} GB");
					SpaceRequiredLabel.Text = ((string)Application.Current.Resources["SpaceRequired"]).Replace("#", $"{gigaBytesRequired:#.0} GB");
				}
				else
				{
					SpaceAvailableLabel.Visibility = Visibility.Collapsed;
					SpaceRequiredLabel.Visibility = Visibility.Collapsed;
					NotEnoughSpaceLabel.Visibility = Visibility.Visible;

					InstallButton.IsEnabled = false;
				}
			}
			catch (Exception)
			{
				InstallButton.IsEnabled = false;
				MessageBox.Show($"Path {InstallationPathLabel.Text} is invalid", (string)Application.Current.Resources["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
