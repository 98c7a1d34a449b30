public enum RuneSlot
{
    First = 1,
    Second,
    Third,
    Fourth,
    Fifth,
    Sixth
}
