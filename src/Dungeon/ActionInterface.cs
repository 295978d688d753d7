namespace Dungeon
{
    /// <summary>
    /// Something a character can do to a target from the action bar.
    /// </summary>
    public interface ActionInterface
    {
        string name { get; }

        bool ActionAvailable(Character actor, Piece target);
        bool UseAction(Character actor, Piece target);
    }
}
