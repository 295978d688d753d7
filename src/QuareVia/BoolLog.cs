namespace QuareVia
{
	/// <summary>
	/// Logging on or off, as an argument that reads better than a bool.
	/// </summary>
	public enum BoolLog
	{
		ON,
		OFF
	}
}
