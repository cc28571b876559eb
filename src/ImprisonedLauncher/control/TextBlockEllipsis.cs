using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ImprisonedLauncher.control;

// A TextBlock whose Text is followed by animated dots while the time runs
public class TextBlockEllipsis : TextBlock
{
	private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
	private string _text = "";
	private int _dotCount;

	public TextBlockEllipsis()
	{
		_timer.Tick += (_, _) =>
		{
			_dotCount = (_dotCount + 1) % 4;
			Text = _text + new string('.', _dotCount);
		};
	}

	public void StartTime()
	{
		_text = Text;
		_dotCount = 0;
		_timer.Start();
	}

	public void StopTime()
	{
		if (_timer.IsEnabled == false) return;
		_timer.Stop();
		Text = _text;
	}
}
