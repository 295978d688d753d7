using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
    /// One step of a path, linked back to the step it came from. cost is the price of this one
    /// step, not of the path so far; a path's cost is the sum along its previous links. Steps of
    /// the same place are equal, whatever their link and cost.
    /// </summary>
    public abstract class PathStep
    {
        private PathStep m_previous;
        private float m_cost;

        protected PathStep(PathStep previous, float cost)
        {
            m_previous = previous;
            m_cost = cost;
        }

        public PathStep previous { get { return m_previous; } }
        public float cost { get { return m_cost; } }

        /// <summary>
        /// The steps that can follow this one, each linked back to it with its own cost.
        /// </summary>
        public abstract List<PathStep> GetNextSteps();

        /// <summary>
        /// Straight-line distance to the place of another step; never more than the cost of any
        /// path between them.
        /// </summary>
        public abstract float DistanceTo(PathStep other);

        public abstract override bool Equals(object other);
        public abstract override int GetHashCode();
    }
}
