/*
 * Holds one tile's animation state: its frame list, frame time and type, plus a running timer,
 * frame index and step direction.
 */
using QuareVia;

namespace SpriteTile
{
	// Stores animation info for tiles that have them
	public class AnimationInfo
	{
		public uint[] tileInfoArray;
		public float frameTime;
		public float timer;
		public int frame;
		public AnimType animType;
		public int direction;
		
		public AnimationInfo(uint[] tileInfoArray, float frameTime, AnimType animType)
		{
			this.tileInfoArray = tileInfoArray;
			this.frameTime = frameTime;
			this.animType = animType;

			// Initialize
			timer = 0f;
			frame = 0;
			// Direction is 0 for zero or one frame and 1 otherwise; a null array throws here.
			direction = tileInfoArray.Length > 1 ? 1 : 0;
		}
	}
}
