namespace Game.Main
{
    // the values line up with RuneType
    public enum RuneSetID
    {
        None,
        HealthUp,
        CriticalRatingUp,
        DefenceUp,
        AttackUp,
        EffectResistanceUp,
        EffectAccuracyUp,
        VampirePassive,
        StunByHit,
        VengeanceByHpDrop,
        SpeedUp,
        Count
    }
}
