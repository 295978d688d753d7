using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Integer map position or step, with y up. The fields are plain so callers can set them one at
	/// a time.
	/// </summary>
	public struct Int2
	{
		public static readonly Int2 ZERO = new Int2(0, 0);
		public static readonly Int2 ONE = new Int2(1, 1);
		public static readonly Int2 UP = new Int2(0, 1);
		public static readonly Int2 DOWN = new Int2(0, -1);
		public static readonly Int2 LEFT = new Int2(-1, 0);
		public static readonly Int2 RIGHT = new Int2(1, 0);
		public static readonly Int2 UP_LEFT = new Int2(-1, 1);
		public static readonly Int2 UP_RIGHT = new Int2(1, 1);
		public static readonly Int2 DOWN_LEFT = new Int2(-1, -1);
		public static readonly Int2 DOWN_RIGHT = new Int2(1, -1);

		/// <summary>
		/// Cost of one diagonal step on a path, against 1 for a straight step.
		/// </summary>
		private const float DIAGONAL_STEP = 1.41421356f;

		public int x;
		public int y;

		public Int2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static Int2 operator +(Int2 a, Int2 b)
		{
			return new Int2(a.x + b.x, a.y + b.y);
		}

		public static Int2 operator -(Int2 a, Int2 b)
		{
			return new Int2(a.x - b.x, a.y - b.y);
		}

		public static bool operator ==(Int2 a, Int2 b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Int2 a, Int2 b)
		{
			return a.x != b.x || a.y != b.y;
		}

		public override bool Equals(object other)
		{
			return other is Int2 && this == (Int2)other;
		}

		public override int GetHashCode()
		{
			return x * 73856093 ^ y * 19349663;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}

		/// <summary>
		/// Straight-line distance between the two cells.
		/// </summary>
		public float DistanceTo(Int2 other)
		{
			return (float)System.Math.Sqrt(SquareDistanceTo(other));
		}

		public int SquareDistanceTo(Int2 other)
		{
			int dx = other.x - x;
			int dy = other.y - y;
			return dx * dx + dy * dy;
		}

		/// <summary>
		/// Length of the shortest walk on the grid when straight steps cost 1 and diagonal steps
		/// cost the square root of 2, the step costs of map paths: (2, 1) away is one diagonal and
		/// one straight step, about 2.41.
		/// </summary>
		public float PathDistanceTo(Int2 other)
		{
			int dx = Mathf.Abs(other.x - x);
			int dy = Mathf.Abs(other.y - y);
			int diagonal = Mathf.Min(dx, dy);
			return (Mathf.Max(dx, dy) - diagonal) + diagonal * DIAGONAL_STEP;
		}

		/// <summary>
		/// The step towards other: each component is -1, 0 or 1.
		/// </summary>
		public Int2 DirectionTo(Int2 other)
		{
			return new Int2(System.Math.Sign(other.x - x), System.Math.Sign(other.y - y));
		}

		public Vector3 ToVector3(float z)
		{
			return new Vector3(x, y, z);
		}
	}
}
