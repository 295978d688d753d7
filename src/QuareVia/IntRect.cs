using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Integer rectangle of cells: x and y are the first cell, xEnd and yEnd one past the last.
	/// </summary>
	public struct IntRect
	{
		public enum Inclusive
		{
			FALSE,
			TRUE
		}

		public enum Inverse
		{
			FALSE,
			TRUE
		}

		public int x;
		public int y;
		public int width;
		public int height;

		public IntRect(int x, int y, int width, int height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public int xEnd
		{
			get
			{
				return x + width;
			}
		}

		public int yEnd
		{
			get
			{
				return y + height;
			}
		}

		/// <summary>
		/// Rectangle between two corners given in any order. Inclusive takes in the cells of the
		/// second corner, so (0, 0) to (2, 1) is 3 by 2 cells, otherwise 2 by 1.
		/// </summary>
		public static IntRect OrderMinMax(int x1, int y1, int x2, int y2, Inclusive inclusive)
		{
			int xMin = Mathf.Min(x1, x2);
			int yMin = Mathf.Min(y1, y2);
			int add = inclusive == Inclusive.TRUE ? 1 : 0;
			return new IntRect(xMin, yMin, Mathf.Max(x1, x2) - xMin + add, Mathf.Max(y1, y2) - yMin + add);
		}

		/// <summary>
		/// Cuts the rectangle to the cells of a maxWidth by maxHeight map. The start stays on a map
		/// cell, so a rectangle wholly off the map keeps a start inside it and a size of zero.
		/// </summary>
		public void ClampPositive(int maxWidth, int maxHeight)
		{
			int xMin = Mathf.Max(x, 0);
			int yMin = Mathf.Max(y, 0);
			width = Mathf.Max(Mathf.Min(xEnd, maxWidth) - xMin, 0);
			height = Mathf.Max(Mathf.Min(yEnd, maxHeight) - yMin, 0);
			x = Mathf.Max(Mathf.Min(xMin, maxWidth - 1), 0);
			y = Mathf.Max(Mathf.Min(yMin, maxHeight - 1), 0);
		}

		/// <summary>
		/// True when other lies wholly inside this rectangle; with Inverse.TRUE, when this lies
		/// wholly inside other.
		/// </summary>
		public bool Contains(IntRect other, Inverse inverse)
		{
			if (inverse == Inverse.TRUE)
			{
				return other.Contains(this, Inverse.FALSE);
			}
			return other.x >= x && other.y >= y && other.xEnd <= xEnd && other.yEnd <= yEnd;
		}
	}
}
