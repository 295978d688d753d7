namespace QuareVia
{
	/// <summary>
	/// Show or hide, as an argument that reads better than a bool.
	/// </summary>
	public enum BoolVisible
	{
		SHOW,
		HIDE
	}
}
