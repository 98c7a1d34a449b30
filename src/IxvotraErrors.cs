/// <summary>
/// Error codes carried by game and service responses. NoError is 0, and callers such as the welcome
/// screen compare against it to detect success.
/// </summary>
public enum IxvotraErrors
{
	NoError,
	NotEnoughResources,
	NotEnoughMagic,
	NotEnoughScrolls,
	NotEnoughGems,
	NotEnoughEnergy,
	NotEnoughSlotsForHeroes,
	NoSuchMonster,
	WrongMonster,
	WrongGradeOfMonster,
	MonsterCantBeEvolved,
	MonsterIsAlreadyAtMaxLevel,
	TheSameMonster,
	NotEnoughMonsters,
	TooManyMonsters,
	NotEnoughStones,
	MonsterIsAlreadyAwakened,
	NoSuchLevel,
	CantLaunchLevelInThisMode,
	NotEnoughExperience,
	WrongResourceType,
	CantUseActviveMonster,
	RunesStorageIsFull,
	ChanceCheckFailed,
	MaxRuneLevel,
	NoRuneInThisSlot,
	ThisRuneIsNotActive,
	AlreadyHasRuneInThisSlot,
	NoSuchRune,
	BadSlotForActivation,
	MonsterIsAlreadyActive,
	CantActivateMonsterNow,
	YourStorageIsFull,
	CantRemoveAllMonsters,
	WrongCredentials,
	UnknownError,
	ConnectionError,
	NotRegistered,
	/// <summary>
	/// When registration returns this, the welcome screen treats it as an existing account and asks
	/// for a password.
	/// </summary>
	DuplicateRecord,
	NameLength,
	/// <summary>
	/// The welcome screen shows this when local e-mail validation fails.
	/// </summary>
	InvalidEmail,
	InvalidArgument,
	AlreadyClaimed,
	NotEnoughPoints,
	ServerError,
	NoTakeOffRunePrice,
	AlreadyRedeemed,
	CodeExpired,
	InvalidCode,
	TheSameName,
	EventsAreNotAvailable,
	PurchasesLimitReached,
	BoundToAnotherAcc,
	WrongAccount,
	AlreadyBound,
	NotEnoughArenaEnergy,
	ServerAccHasHigherVersion,
	CantGetToken,
	CantLogin,
	CantAffordBundlePurchase
}
