/// <summary>
/// The six elements; Count is 6 and None comes after it.
/// </summary>
public enum ElementType
{
	Fire,
	Water,
	Air,
	Earth,
	Light,
	Dark,
	Count,
	None
}
