public enum ETeamsQuantity
{
    My = 0,
    Enemy = 1,
    Max = 2
}
