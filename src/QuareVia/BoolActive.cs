namespace QuareVia
{
	/// <summary>
	/// Active or inactive, as an argument that reads better than a bool.
	/// </summary>
	public enum BoolActive
	{
		ACTIVE,
		INACTIVE
	}
}
