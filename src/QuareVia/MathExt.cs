/*
 * Rounds half away from zero by truncating after adding ±0.5: 2.5→3, -2.5→-3.
 */
namespace QuareVia
{
    public class MathExt
    {
        public static float RoundSimple(float value)
        {
            return (int)(value + (value >= 0 ? 0.5 : -0.5));
        }

        public static int RoundSimpleInt(float value)
        {
            return (int)RoundSimple(value);
        }
    }
}
