namespace Clicker
{
    /// <summary>
    /// Underlying values follow declaration order from Loading = 0, so inserting a member shifts
    /// the ones after it.
    /// </summary>
    public enum UIState
    {
        Loading,
        Game,
        BankHard,
        BankSoft,
        Boosters,
        Map,
        Settings,
        Start
    }
}
