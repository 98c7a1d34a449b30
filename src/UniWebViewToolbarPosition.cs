/// <summary>
/// Two toolbar positions for the web view: Top and Bottom.
/// </summary>
public enum UniWebViewToolbarPosition
{
	Top,
	Bottom
}
