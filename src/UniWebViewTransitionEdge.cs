/// <summary>
/// Web view transition edges; None is the default zero value.
/// </summary>
public enum UniWebViewTransitionEdge
{
	None,
	Top,
	Left,
	Bottom,
	Right
}
