/// <summary>
/// Kinds of buff and debuff effects; Count is 29, the number of values before it, None included.
/// </summary>
public enum BuffType
{
	None,
	AbsorbDamage,
	ChangeDamageOut,
	ChangeDamageIn,
	ChangeCharacteristic,
	Stun,
	Sleep,
	Silence,
	Provoke,
	DamageOverTime,
	RestoreHP,
	CounterAttack,
	ReflectDmg,
	ImmuneToDmg,
	ImmuneToDebuffs,
	ImmuneToBuffs,
	Unkillable,
	NoHealing,
	ChangeGlancingHit,
	ChangeCrushingHit,
	ChangeSpeedAndEnergy,
	CritResist,
	IncreaseCharacteristicEachMove,
	AdditionalMove,
	BuffBomb,
	IgnoreArmor,
	RuneSetBuffVampire,
	RuneSetBuffStun,
	RuneSetBuffVengeance,
	Count
}
