namespace Dungeon
{
    /// <summary>
    /// An attack a character can make: its assault data and boost by level, the animation it
    /// plays, and what happens once it is done.
    /// </summary>
    public interface AssaultInterface
    {
        string name { get; }
        BoostData boostData { get; }
        string animation { get; }

        AssaultSkill GetSkillBoost(int level);
        AssaultData GetAssaultData(int level);
        void AssaultComplete();
    }
}
