/// <summary>
/// Building types; only None is defined, so Count equals 1.
/// </summary>
public enum BuildingType
{
	None,
	Count
}
