namespace ImprisonedLauncher;

// ImageHeader is an image address, empty when the post has none
public record PostEntry(string Title, string Content, string ImageHeader, string Url);
