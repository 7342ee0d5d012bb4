namespace Clicker
{
    /// <summary>
    /// Paying with Soft is recorded as a soft purchase per creature; any other type counts as hard.
    /// </summary>
    public enum MoneyType
    {
        Soft,
        Hard
    }

    public enum UpgradeType
    {
        BubbleTime,
        BubbleCreature,
        Magnet,
        MergeBonus,
        MoneyBox
    }

    public enum BoosterType
    {
        Income,
        BubbleTime,
        CreaturesDiscount
    }

    /// <summary>
    /// Where missions show it, a MoneySoftBySoftSpeed value is multiplied by the current soft
    /// income per second.
    /// </summary>
    public enum RewardType
    {
        MoneyHard,
        MoneySoft,
        NoAds,
        MoneySoftBySoftSpeed,
        MaxCreature
    }

    public enum GameCategory
    {
        monster,
        booster,
        planet,
        upgrade
    }

    public enum GameScreen
    {
        monsters,
        boosters,
        map,
        upgrades
    }

    public enum AdsPlacement
    {
        mission,
        money_box,
        crytstal_not_enough,
        crystal_bank,
        monster
    }

    public enum QuestType
    {
        Merge,
        Purchase
    }
}
