using System;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ImprisonedLauncher.control;

public partial class WordpressPost
{
	private string _backgroundImage = "";

	public WordpressPost()
	{
		InitializeComponent();
	}

	public string TitleText
	{
		get => TitleLabel.Text;
		set => TitleLabel.Text = value;
	}

	public string ContentText
	{
		get => ContentLabel.Text;
		set => ContentLabel.Text = value;
	}

	public string BackgroundImage
	{
		get => _backgroundImage;
		set
		{
			_backgroundImage = value;
			HeaderImage.Source = value == "" ? null : new BitmapImage(new Uri(value));
		}
	}

	public string Link { get; set; } = "";

	private void WordpressPost_OnClick(object sender, MouseButtonEventArgs e)
	{
		Process.Start(new ProcessStartInfo
		{
			FileName = Link,
			UseShellExecute = true
		});
	}
}
