// Stand-in for the Ookii.Dialogs.Wpf package, which the NuGet registry here doesn't serve:
// only what InstallationWindow and SettingsWindow call, handed on to the Windows Forms folder dialog.
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Ookii.Dialogs.Wpf;

public class VistaFolderBrowserDialog
{
	public bool UseDescriptionForTitle { get; set; }
	public bool ShowNewFolderButton { get; set; }
	public string SelectedPath { get; set; } = "";

	public bool? ShowDialog(Window owner)
	{
		using FolderBrowserDialog dialog = new FolderBrowserDialog
		{
			UseDescriptionForTitle = UseDescriptionForTitle,
			ShowNewFolderButton = ShowNewFolderButton,
			SelectedPath = SelectedPath
		};
		NativeWindow ownerWindow = new NativeWindow();
		ownerWindow.AssignHandle(new WindowInteropHelper(owner).Handle);
		bool bSelected = dialog.ShowDialog(ownerWindow) == DialogResult.OK;
		ownerWindow.ReleaseHandle();
		if (bSelected) SelectedPath = dialog.SelectedPath;
		return bSelected;
	}
}
