namespace SpriteTile
{
	// How an animated tile steps through its frames
	public enum AnimType
	{
		LOOP,
		PING_PONG,
		ONCE
	}
}
