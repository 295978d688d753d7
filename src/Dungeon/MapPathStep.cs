using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
    /// <summary>
    /// A step onto a map cell. The next steps are the eight cells around it: a straight step costs
    /// 1 and a diagonal one the square root of 2.
    /// </summary>
    public class MapPathStep : PathStep
    {
        private const float STRAIGHT_COST = 1.0f;
        // the square root of 2
        private const float DIAGONAL_COST = 1.41421356f;

        private Int2 m_pos;

        public MapPathStep(Int2 pos, PathStep previous, float cost)
            : base(previous, cost)
        {
            m_pos = pos;
        }

        public Int2 pos { get { return m_pos; } }

        public override List<PathStep> GetNextSteps()
        {
            List<PathStep> steps = new List<PathStep>(8);
            for (int y = -1; y <= 1; y++)
            {
                for (int x = -1; x <= 1; x++)
                {
                    if (x != 0 || y != 0)
                    {
                        float stepCost = (x != 0 && y != 0) ? DIAGONAL_COST : STRAIGHT_COST;
                        steps.Add(new MapPathStep(new Int2(m_pos.x + x, m_pos.y + y), this, stepCost));
                    }
                }
            }
            return steps;
        }

        public override float DistanceTo(PathStep other)
        {
            return m_pos.DistanceTo(((MapPathStep)other).m_pos);
        }

        public override bool Equals(object other)
        {
            return other is MapPathStep && ((MapPathStep)other).m_pos == m_pos;
        }

        public override int GetHashCode()
        {
            return m_pos.GetHashCode();
        }
    }
}
