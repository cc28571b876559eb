using System;
using System.Windows;
using System.Windows.Input;

namespace ImprisonedLauncher.windows;

public partial class ReleasesNotesWindow
{
	public ReleasesNotesWindow(Action onClosedReleasesNotesWindow)
	{
		Closed += (_, _) => onClosedReleasesNotesWindow();
		InitializeComponent();
	}

	private async void ReleasesNotesWindow_OnLoaded(object sender, RoutedEventArgs e)
	{
		try
		{
			ReleaseNotesText.Text = await BinariesDownloader.GetReleaseNotesFromServer();
		}
		catch (Exception)
		{
			ReleaseNotesText.Text = Application.Current.Resources["CantConnectServerUpdate"] as string;
		}
	}

	private void ReleasesNotesWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
	{
		//Drag window by mouse event
		if (IsLoaded && IsActive && Mouse.LeftButton == MouseButtonState.Pressed)
		{
			DragMove();
		}
	}

	private void ReleasesNotesWindow_ButtonClicked(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
