using System;
using System.Windows;
using System.Windows.Input;
using Ookii.Dialogs.Wpf;

namespace ImprisonedLauncher.windows;

public partial class SettingsWindow
{
	public SettingsWindow(Action onClosedSettingsWindow)
	{
		Closed += (_, _) => onClosedSettingsWindow();
		InitializeComponent();
	}

	private void SettingsWindow_OnLoaded(object sender, RoutedEventArgs e)
	{
		InstallationPathLabel.Text = Settings.InstallationPath;
	}

	private void SettingsWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
	{
		//Drag window by mouse event
		if (IsLoaded && IsActive && Mouse.LeftButton == MouseButtonState.Pressed)
		{
			DragMove();
		}
	}

	private void SettingsWindow_ButtonClicked(object sender, RoutedEventArgs e)
	{
		Close();
	}

	private void SettingsWindow_PathClicked(object sender, MouseButtonEventArgs e)
	{
		var dialog = new VistaFolderBrowserDialog { UseDescriptionForTitle = true, ShowNewFolderButton = true };

		if (dialog.ShowDialog(this).GetValueOrDefault())
		{
			Settings.InstallationPath = dialog.SelectedPath;
			InstallationPathLabel.Text = Settings.InstallationPath;
		}
	}
}
