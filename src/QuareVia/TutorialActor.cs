namespace QuareVia
{
	/// <summary>
	/// Something on the map that a tutorial can point at a target position, Int2.ZERO for none.
	/// </summary>
	public interface TutorialActor
	{
		void SetTutorialTarget(Int2 position);
	}
}
