namespace Dungeon
{
    /// <summary>
    /// A monster kind's data asset: its rules data, folio key and a way to build its model.
    /// </summary>
    public interface MonsterInterface
    {
        string name { get; }
        /// <summary>
        /// Folio key, "DataClass:asset".
        /// </summary>
        string key { get; }
        bool scarce { get; }
        string description { get; }
        MonsterData data { get; }

        AnimationModel InstantiateModel();
    }
}
