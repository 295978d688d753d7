namespace QuareVia
{
	/// <summary>
	/// Reset or skip resetting, as an argument that reads better than a bool.
	/// </summary>
	public enum BoolReset
	{
		RESET,
		SKIP
	}
}
