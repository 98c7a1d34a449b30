/// <summary>
/// Rune set types; None is 0 and Count is 11.
/// </summary>
public enum RuneType
{
	None,
	Endurance,
	CriticalHit,
	Protection,
	Power,
	Accuracy,
	Resistance,
	Vampire,
	Stun,
	Vengeance,
	Speed,
	Count
}
