/// <summary>
/// Combat outcome flags; Kill is declared after Count, outside its range.
/// </summary>
public enum ActionFlags
{
	Absorb,
	Critical,
	Crushing,
	Glancing,
	Resist,
	IncreaseAttackBar,
	DecreaseAttackBar,
	Immune,
	Invulnerable,
	Reflect,
	Unkillable,
	Unhealable,
	Missed,
	Count,
	Kill
}
