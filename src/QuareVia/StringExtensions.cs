using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// String helpers for UI text.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Wraps the text in a rich text colour tag, e.g. "&lt;color=#00FFFFFF&gt;text&lt;/color&gt;"
		/// for cyan.
		/// </summary>
		public static string ColorText(this string text, Color color)
		{
			return "<color=#" + ColorByte(color.r) + ColorByte(color.g) + ColorByte(color.b) + ColorByte(color.a) + ">" + text + "</color>";
		}

		/// <summary>
		/// A channel as two hex digits, 0 to 1 mapped to 00 to FF.
		/// </summary>
		private static string ColorByte(float value)
		{
			return ((int)Mathf.Round(Mathf.Clamp01(value) * 255f)).ToString("X2");
		}
	}
}
