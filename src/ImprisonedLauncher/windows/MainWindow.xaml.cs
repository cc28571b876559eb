/*
 * Drives the launcher's start-up screen. On load it checks where the program runs from, starts the
 * music and shows the build version. It then either installs or updates the client, when
 * relaunched with --install or --update, or checks launcher and game versions against the update
 * server, and after that it loads recent posts and the game server status.
 * CheckServerBinariesVersions decides what the main button does by swapping its PreviewMouseDown
 * handler. Installs and updates run through ExecuteSteps, a sequence of InstallStep actions shown
 * on the installation panel. Work that needs elevation is done by relaunching the program with
 * flags through App.RunProgramAgain rather than in this process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ookii.Dialogs.Wpf;

namespace ImprisonedLauncher.windows
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Created once in the constructor and never replaced. Its token is passed to the client
        /// and launcher downloads, and MainWindow_Cancel is the only place that signals it.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Kept for the window's lifetime so the looping music can be stopped later. Its stream is
        /// loaded only on the first play.
        /// </summary>
        private readonly SoundPlayer _soundPlayer;

        public MainWindow()
        {
            InitializeComponent();
            _cancellationTokenSource = new CancellationTokenSource();
            _soundPlayer = new SoundPlayer();
        }

        /// <summary>
        /// Start-up entry point. The command-line flags checked here are the ones
        /// MainWindow_InstallGameClicked and MainWindow_UpdateGameClicked pass when they relaunch
        /// the program. The posts and game server checks run on every path.
        /// </summary>
        private async void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (App.IsProgramExecutedFromTempFolder())
            {
                MessageBox.Show(Application.Current.Resources["ExtractBeforeUsing"] as string,
                    Application.Current.Resources["Error"] as string, MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
            }
            PlayBackgroundMusic(Settings.BackgroundMusicEnabled);
            FillLauncherVersion();
            ShowPanel(EMainPanel.Main);

            // InstallClient returns void, so the posts and server checks below start alongside the
            // installation steps rather than after they finish.
            if (Environment.GetCommandLineArgs().Any(arg => arg == "--install"))
            {
                // Install via cli (admin permissions)
                bool bCreateShortcut = Environment.GetCommandLineArgs().Any(arg => arg == "--install_shortcut");
                InstallClient(bCreateShortcut);

                await PopulatePosts();
                await CheckGameServer();
            }
            else if (Environment.GetCommandLineArgs().Any(arg => arg == "--update"))
            {
                // Update via cli (admin permissions)
                InstallClient(false);

                await PopulatePosts();
                await CheckGameServer();
            }
            else
            {
                // The normal start checks versions first, so the main button's role is set before
                // posts and server status load.
                await CheckServerBinariesVersions();
                await PopulatePosts();
                await CheckGameServer();
            }
        }

        private void MainWindow_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not down, so the pressed-state check guards
            // it, along with the checks that the window is loaded and active.
            if (IsLoaded && IsActive && Mouse.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void MainWindow_ButtonClicked(object sender, RoutedEventArgs e)
        {
            // Close ends the whole application, not only this window.
            if (sender.Equals(CloseButton)) Application.Current.Shutdown();
            else if (sender.Equals(MinimizeButton)) WindowState = WindowState.Minimized;
        }

        private void MainWindow_WebsiteClicked(object sender, RoutedEventArgs e)
        {
            // UseShellExecute is needed so the address is handed to the shell and opens in the
            // default browser instead of being run as an executable.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://blog.launcher-site.example/",
                UseShellExecute = true
            });
        }

        private void MainWindow_OptionClicked(object sender, MouseButtonEventArgs e)
        {
            if (sender.Equals(AccountOption))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://forum.launcher-site.example/",
                    UseShellExecute = true
                });
            }
            else if (sender.Equals(SupportOption))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = "http://discord.launcher-site.example/",
                    UseShellExecute = true
                });
            }
            else if (sender.Equals(PatchNotesOption))
            {
                // Dims the background before the modal dialog opens. The callback given to the
                // dialog restores it, and ShowDialog blocks until the dialog closes.
                ShowGrayscaleBackground(true);
                new ReleasesNotesWindow(() => ShowGrayscaleBackground(false)).ShowDialog();
            }
            else if (sender.Equals(SfxOption))
            {
                // Flips the setting and applies it immediately, so the music and the icon match
                // the new value.
                Settings.BackgroundMusicEnabled = !Settings.BackgroundMusicEnabled;
                Trace.WriteLine($"Settings.BackgroundMusicEnabled = {Settings.BackgroundMusicEnabled}");
                PlayBackgroundMusic(Settings.BackgroundMusicEnabled);
            }
            else if (sender.Equals(SettingsOption))
            {
                ShowGrayscaleBackground(true);
                new SettingsWindow(() => ShowGrayscaleBackground(false)).ShowDialog();
            }
        }

        private void MainWindow_PlayClicked(object sender, MouseButtonEventArgs e)
        {
            // The launcher exits only when RunClient reports success. Otherwise the window stays
            // open.
            if (BinariesDownloader.RunClient()) Application.Current.Shutdown();
        }

        private void MainWindow_UpdateLauncherClicked(object sender, MouseButtonEventArgs e)
        {
            // Becomes the main button's handler when the server reports a different launcher
            // version. The "#" in the resource text is replaced with the website address. The
            // dialog has an information icon but uses the error title.
            MessageBox.Show(
                Application.Current.Resources["LauncherCantUpdateItself"]?.ToString()?.Replace("#",
                    "https://blog.launcher-site.example/"),
                Application.Current.Resources["Error"] as string, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Becomes the main button's handler when the client is not registered or its game binary
        /// is missing. The dialog's callback receives whether to install and whether to create a
        /// shortcut.
        /// </summary>
        private void MainWindow_InstallGameClicked(object sender, MouseButtonEventArgs e)
        {
            ShowGrayscaleBackground(true);
            new InstallationWindow((bInstall, bCreateShortcut) =>
            {
                // Even when already elevated, the installation runs in a fresh process started
                // with the install flags, which MainWindow_OnLoaded then reads.
                if (bInstall && App.IsAdministrator)
                {
                    // Install via cli (admin permissions)
                    if (bCreateShortcut) App.RunProgramAgain(true, new[] { "--install", "--install_shortcut" });
                    else App.RunProgramAgain(true, new[] { "--install" });
                }
                else
                {
                    // If the user declined to install, nothing happens here apart from restoring
                    // the background below. A non-admin user is asked first: Yes relaunches with
                    // the same flags, and No shows an error naming the installation path.
                    if (bInstall)
                    {
                        if (App.IsAdministrator == false)
                        {
                            MessageBoxResult result = MessageBox.Show(
                                Application.Current.Resources["AdministratorPrivilegesRequired"] as string,
                                Application.Current.Resources["Error"] as string, MessageBoxButton.YesNo,
                                MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                // Install via cli (admin permissions)
                                if (bCreateShortcut)
                                    App.RunProgramAgain(true, new[] { "--install", "--install_shortcut" });
                                else App.RunProgramAgain(true, new[] { "--install" });
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show(
                                    $"The program cannot be installed in the {Settings.InstallationPath} directory without administrator privileges..",
                                    "Error", System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Error);
                            }
                        }
                    }
                }

                // Runs on every outcome, so the dimmed background is always restored when the
                // dialog's callback returns.
                ShowGrayscaleBackground(false);
            }).ShowDialog();
        }

        /// <summary>
        /// Becomes the main button's handler when the installed game version differs from the
        /// server's. An elevated process relaunches at once with --update. Otherwise the user is
        /// asked, and declining shows an error naming the installation path.
        /// </summary>
        private void MainWindow_UpdateGameClicked(object sender, MouseButtonEventArgs e)
        {
            if (App.IsAdministrator)
            {
                App.RunProgramAgain(true, new[] { "--update" });
                return;
            }

            MessageBoxResult result = MessageBox.Show(
                Application.Current.Resources["AdministratorPrivilegesRequired"] as string,
                Application.Current.Resources["Error"] as string, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // Update via cli (admin permissions)
                App.RunProgramAgain(true, new[] { "--update" });
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(
                    $"The program cannot be updated in the {Settings.InstallationPath} directory without administrator privileges..",
                    "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Nothing is cancelled unless the user answers Yes. The button is then disabled so the
        /// signal is sent only once per download.
        /// </summary>
        private void MainWindow_Cancel(object sender, MouseButtonEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(
                Application.Current.Resources["CancelProgressQuestion"] as string,
                Application.Current.Resources["CANCEL"] as string, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                _cancellationTokenSource.Cancel();
                CancelButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Requests the last five posts. StopTime is called on the loading label in both outcomes.
        /// An empty list leaves the error text in the loading panel. Otherwise the loading panel is
        /// collapsed and one post control is added per entry, in the order returned.
        /// </summary>
        private async Task PopulatePosts()
        {
            List<PostEntry> posts = await Wordpress.GetLastPosts(5);
            LoadingPostsLabel.StopTime();
            if (posts.Count == 0)
            {
                LoadingPostsLabel.Text = Application.Current.Resources["LoadingPostsError"] as string;
            }
            else
            {
                LoadingPostsPanel.Visibility = Visibility.Collapsed;
                PostsPanel.Visibility = Visibility.Visible;
                foreach (PostEntry post in posts)
                {
                    PostsPanelContent.Children.Add(new control.WordpressPost
                    {
                        TitleText = post.Title,
                        ContentText = post.Content,
                        BackgroundImage = post.ImageHeader,
                        Link = post.Url
                    });
                }
            }
        }

        private void FillLauncherVersion()
        {
            // Replace swaps every "#" for the build version, so a second call finds nothing left
            // to replace.
            CopyrightLabel.Text = CopyrightLabel.Text.Replace("#", App.GetBuildVersion());
        }

        /// <summary>
        /// Sets the status text and the main button's handler. The button starts disabled and
        /// labelled as unable until the update server answers. A launcher version mismatch takes
        /// priority over any game check. Each branch detaches MainWindow_PlayClicked before
        /// attaching its own handler. In the up-to-date branch the remove-then-add pair keeps
        /// exactly one Play subscription when this method runs again after an install.
        /// </summary>
        private async Task CheckServerBinariesVersions()
        {
            PlayButton.IsEnabled = false;
            PlayButton.Content = Application.Current.Resources["Unable"] as string;
            if (await Checker.IsUpdateServerUp())
            {
                PlayButton.IsEnabled = true;
                string serverLauncherVersion = await BinariesDownloader.GetLastLauncherVersionFromServer();
                // The versions are compared as exact strings, so any difference, older or newer,
                // counts as an update. For example, "1.0.2" against "1.0.3" takes this branch.
                if (App.GetBuildVersion() != serverLauncherVersion)
                {
                    StatusLabel.Text = (Application.Current.Resources["NewLaunchVersionAvailable"] as string)
                        ?.Replace("#", serverLauncherVersion);
                    PlayButton.Content = Application.Current.Resources["UpdateLauncher"] as string;
                    PlayButton.PreviewMouseDown -= MainWindow_PlayClicked;
                    PlayButton.PreviewMouseDown += MainWindow_UpdateLauncherClicked;
                }
                else if ((Installation.IsClientAtRegistry() &&
                          BinariesDownloader.GameBinaryExistAtRegistryKeyPath() == false) ||
                         Installation.IsClientAtRegistry() == false)
                {
                    string serverGameVersion = await BinariesDownloader.GetLastGameVersionFromServer();
                    StatusLabel.Text = (Application.Current.Resources["NewGameVersionAvailable"] as string)
                        ?.Replace("#", serverGameVersion);
                    PlayButton.Content = Application.Current.Resources["InstallGame"] as string;
                    PlayButton.PreviewMouseDown -= MainWindow_PlayClicked;
                    PlayButton.PreviewMouseDown += MainWindow_InstallGameClicked;
                }
                else
                {
                    // A null local version never equals the server string, so an unreadable
                    // installed version is offered as an update.
                    string? localInstalledVersion = BinariesDownloader.GetClientInstalledVersion();
                    string serverGameVersion = await BinariesDownloader.GetLastGameVersionFromServer();

                    if (localInstalledVersion != serverGameVersion)
                    {
                        StatusLabel.Text = (Application.Current.Resources["NewGameVersionAvailable"] as string)
                            ?.Replace("#", serverGameVersion);
                        PlayButton.Content = Application.Current.Resources["UpdateGame"] as string;
                        PlayButton.PreviewMouseDown -= MainWindow_PlayClicked;
                        PlayButton.PreviewMouseDown += MainWindow_UpdateGameClicked;
                    }
                    else
                    {
                        StatusLabel.Text = Application.Current.Resources["GameIsUpToDate"] as string;
                        PlayButton.Content = Application.Current.Resources["Play"] as string;
                        PlayButton.PreviewMouseDown -= MainWindow_PlayClicked;
                        PlayButton.PreviewMouseDown += MainWindow_PlayClicked;
                    }
                }
            }
            else
            {
                // The server is unreachable, so the button stays disabled with its "unable" text
                // and only the status label explains why.
                PlayButton.IsEnabled = false;
                StatusLabel.Text = Application.Current.Resources["CantConnectServerUpdate"] as string;
            }
        }


        /// <summary>
        /// Colours the server status label: green-yellow when the game server answers, brown when
        /// it does not.
        /// </summary>
        private async Task CheckGameServer()
        {
            if (await Checker.IsGameServerUp())
            {
                ServerStatusLabel.Text = Application.Current.Resources["ServerOn"] as string;
                ServerStatusLabel.Foreground = new SolidColorBrush(Colors.GreenYellow);
            }
            else
            {
                ServerStatusLabel.Text = Application.Current.Resources["ServerOff"] as string;
                ServerStatusLabel.Foreground = new SolidColorBrush(Colors.Brown);
            }
        }

        /// <summary>
        /// Hidden, not Collapsed, keeps both panels' layout space. Entering the installation panel
        /// disables Cancel until a download step enables it. Any other enum value throws.
        /// </summary>
        private void ShowPanel(EMainPanel panel)
        {
            switch (panel)
            {
                case EMainPanel.Main:
                    MainPanel.Visibility = Visibility.Visible;
                    InstallationPanel.Visibility = Visibility.Hidden;
                    break;

                case EMainPanel.Installation:
                    MainPanel.Visibility = Visibility.Hidden;
                    InstallationPanel.Visibility = Visibility.Visible;
                    CancelButton.IsEnabled = false;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(panel), panel, null);
            }
        }

        /// <summary>
        /// Shows the blur overlay together with hiding the logo and flag, or the reverse, so the
        /// three are always in opposite states.
        /// </summary>
        private void ShowGrayscaleBackground(bool bVisible)
        {
            if (bVisible)
            {
                BlurBitmap.Visibility = Visibility.Visible;
                BackgroundLogo.Visibility = Visibility.Hidden;
                PreAlphaFlag.Visibility = Visibility.Hidden;
            }
            else
            {
                BlurBitmap.Visibility = Visibility.Hidden;
                BackgroundLogo.Visibility = Visibility.Visible;
                PreAlphaFlag.Visibility = Visibility.Visible;
            }
        }

        private void PlayBackgroundMusic(bool bPlay)
        {
            if (bPlay)
            {
                // The ??= loads the embedded WAV resource only once, and later toggles reuse that
                // stream. PlayLooping repeats it until Stop is called.
                _soundPlayer.Stream ??= Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("ImprisonedLauncher.resources.LauncherBackgroundMusic.wav");
                _soundPlayer.PlayLooping();
                // The speaker glyph and full opacity mark the music as on. The muted glyph at half
                // opacity marks it as off.
                SfxOption.Text = "🔈";
                SfxOption.Opacity = 1;
            }
            else
            {
                _soundPlayer.Stop();
                SfxOption.Text = "🔇";
                SfxOption.Opacity = 0.5;
            }
        }

        /// <summary>
        /// Registers the client in the registry before running the update steps, so the registry
        /// entry exists even if a step fails. A desktop shortcut is created only after every step
        /// succeeds. Exceptions that escape the steps land in the catches below.
        /// </summary>
        private async void InstallClient(bool bCreateShortcut)
        {
            try
            {
                Installation.AddClientAtRegistry();
                bool bUpdate = await UpdateClient();
                if (bUpdate == false)
                    System.Windows.Forms.MessageBox.Show("Installation failed.", "Error",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                else if (bCreateShortcut) Installation.CreateDesktopShortcut();
            }
            catch (SecurityException sec) when (sec.Message.Contains("registry access"))
            {
                System.Windows.Forms.MessageBox.Show(
                    $"The program cannot be installed in the {Settings.InstallationPath} directory without administrator privileges.",
                    "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Generic exception
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Installs or updates the client in four ordered steps. The first false result stops
        /// ExecuteSteps before the later steps run.
        /// </summary>
        private async Task<bool> UpdateClient()
        {
            return await ExecuteSteps(
                new InstallStep(Application.Current.Resources["CheckingVCRuntime"] as string,
                    async () =>
                    {
                        // The first step hides the progress bar, pauses a second and checks the
                        // VC++ runtime. If the runtime is missing, the step offers to open the
                        // installer address only when one is known, and returns false whatever the
                        // answer, so nothing is downloaded.
                        ProgressbarPanel.Visibility = Visibility.Hidden;
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        if (Checker.IsVCppRuntimeInstalled() == false)
                        {
                            string? url = Checker.GetVCppInstallerURL();
                            if (!string.IsNullOrEmpty(url))
                            {
                                MessageBoxResult result = MessageBox.Show(
                                    Application.Current.Resources["VCRuntimeUninstalled"] as string,
                                    Application.Current.Resources["Error"] as string, MessageBoxButton.YesNo,
                                    MessageBoxImage.Error);
                                if (result == MessageBoxResult.Yes)
                                {
                                    Process.Start(new ProcessStartInfo
                                    {
                                        FileName = url,
                                        UseShellExecute = true
                                    });
                                }
                            }

                            ShowPanel(EMainPanel.Main);
                            return false;
                        }

                        return true;
                    }),
                new InstallStep(Application.Current.Resources["DownloadingPatch"] as string,
                    async () =>
                    {
                        // Dispatcher.Invoke runs the visibility change on the window's UI thread.
                        Dispatcher.Invoke(() => ProgressbarPanel.Visibility = Visibility.Visible);

                        try
                        {
                            // Cancel is enabled only while the download runs. Any exception,
                            // including one raised by cancellation, is shown and turns into a
                            // false result.
                            CancelButton.IsEnabled = true;
                            await BinariesDownloader.DownloadLastClient(Progressbar, ProgressbarLabel,
                                _cancellationTokenSource.Token);
                            CancelButton.IsEnabled = false;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "Error (Downloading)");
                            return false;
                        }

                        return true;
                    }),
                new InstallStep(Application.Current.Resources["UnpackingPatch"] as string,
                    async () =>
                    {
                        Dispatcher.Invoke(() => ProgressbarPanel.Visibility = Visibility.Visible);
                        // Unpacking always reports success. An exception here is not caught in the
                        // step and propagates to InstallClient.
                        await BinariesDownloader.ExtractFile(Progressbar, ProgressbarLabel);
                        return true;
                    }),
                new InstallStep(Application.Current.Resources["DeletingTempFiles"] as string, async () =>
                {
                    // The last step deletes temp files and waits two seconds. It then reruns the
                    // version check so the main button reflects the newly installed version.
                    Dispatcher.Invoke(() => ProgressbarPanel.Visibility = Visibility.Hidden);
                    await BinariesDownloader.CleanTempFilePath();
                    await Task.Delay(TimeSpan.FromSeconds(2));
                    await CheckServerBinariesVersions();
                    return true;
                })
            );
        }

        /// <summary>
        /// Works only when the launcher binary exists at the registry path. Otherwise it offers the
        /// website download and returns false. When it does run, it downloads the launcher into
        /// temp and then copies it into the install path.
        /// </summary>
        private async Task<bool> UpdateLauncher()
        {
            if (!BinariesDownloader.LauncherBinaryExistAtRegistryKeyPath())
            {
                MessageBoxResult result = MessageBox.Show(
                    "ImprisonedLauncher can't update itself if program has not installed previously. Download the latest version from our website.\nDo you want to download it now?",
                    "Error", MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes) await BinariesDownloader.DownloadLastLauncherFromWebsite();
                return false;
            }

            return await ExecuteSteps(
                new InstallStep(Application.Current.Resources["DownloadingPatch"] as string, async () =>
                {
                    ProgressbarPanel.Visibility = Visibility.Visible;
                    try
                    {
                        CancelButton.IsEnabled = true;
                        await BinariesDownloader.DownloadLastLauncher(Progressbar, ProgressbarLabel,
                            _cancellationTokenSource.Token);
                        CancelButton.IsEnabled = false;
                    }
                    catch (Exception)
                    {
                        App.RunProgramAgain(false, Array.Empty<string>()); //Since we are in main window we have to reload the launcher
                        return false;
                    }

                    return true;
                }),
                new InstallStep(Application.Current.Resources["UnpackingPatch"] as string, async () =>
                {
                    ProgressbarPanel.Visibility = Visibility.Visible;
                    await BinariesDownloader.CopyLauncherFromTempToInstallPath();
                    return true;
                }));
        }

        /// <summary>
        /// Switches to the installation panel and builds one step label per InstallStep. After a
        /// one-second pause it runs the steps in order, calling StartTime and StopTime on each
        /// step's label around its action. For example, with four steps where the second returns
        /// false, the third and fourth never run and the main panel returns at once. Clear empties
        /// only the local list, so the labels stay in the panel until the next call clears it.
        /// </summary>
        private async Task<bool> ExecuteSteps(params InstallStep[] steps)
        {
            ShowPanel(EMainPanel.Installation);
            InstallTextBlockEllipsisPanel.Children.Clear();
            List<control.TextBlockEllipsis> textBlockEllipses = new List<control.TextBlockEllipsis>();
            foreach (var step in steps)
            {
                textBlockEllipses.Add(new control.TextBlockEllipsis { Text = step.DisplayText });
                InstallTextBlockEllipsisPanel.Children.Add(textBlockEllipses.Last());
            }

            await Task.Delay(TimeSpan.FromSeconds(1));
            for (int i = 0; i < steps.Length; i++)
            {
                textBlockEllipses[i].StartTime();
                // An exception from a step skips the return to the main panel below and propagates
                // to the caller.
                bool bResult = await steps[i].Action.Invoke();
                textBlockEllipses[i].StopTime();
                if (bResult == false)
                {
                    //Failed
                    textBlockEllipses.Clear();
                    ShowPanel(EMainPanel.Main);

                    return false;
                }
            }

            await Task.Delay(TimeSpan.FromSeconds(1));
            textBlockEllipses.Clear();
            ShowPanel(EMainPanel.Main);

            return true;
        }

        /// <summary>
        /// Selects which of the two mutually exclusive panels ShowPanel makes visible.
        /// </summary>
        private enum EMainPanel
        {
            Main,
            Installation
        }

        /// <summary>
        /// Pairs the text shown for a step with the action that performs it. The action returns
        /// true to let ExecuteSteps continue and false to stop the sequence.
        /// </summary>
        private struct InstallStep
        {
            public readonly string DisplayText;
            public readonly Func<Task<bool>> Action;

            public InstallStep(string displayText, Func<Task<bool>> action)
            {
                DisplayText = displayText;
                Action = action;
            }
        }
    }
}
