using System.Collections.Generic;

namespace Dungeon
{
    /// <summary>
    /// A path found by an A* search, kept as its last step; the steps link back to the start
    /// through previous.
    /// </summary>
    public class PathList
    {
        /// <summary>
        /// Whether a step may be taken; steps it refuses are left out of the search.
        /// </summary>
        public delegate bool ValidStep(PathStep step);

        // a step waiting in the search, with the cost of its path and that cost plus the estimate
        // still to go
        private class OpenStep
        {
            public PathStep step;
            public float pathCost;
            public float totalEstimate;
        }

        private PathStep m_lastStep;
        private float m_totalCost;

        private PathList(PathStep lastStep, float totalCost)
        {
            m_lastStep = lastStep;
            m_totalCost = totalCost;
        }

        public PathStep lastStep { get { return m_lastStep; } }
        public float totalCost { get { return m_totalCost; } }

        /// <summary>
        /// The cheapest path from start to the first step within range of end (distance at most
        /// range), taking only steps that valid accepts and whose path costs at most maxCost; null
        /// when there is none. end itself need not be valid, and start is not tested. A start
        /// already within range gives a path of start alone, of cost 0.
        /// </summary>
        public static PathList FindPath(PathStep start, PathStep end, float maxCost, ValidStep valid, float range)
        {
            List<OpenStep> open = new List<OpenStep>();
            Dictionary<PathStep, float> bestCosts = new Dictionary<PathStep, float>();
            HashSet<PathStep> closed = new HashSet<PathStep>();

            open.Add(new OpenStep { step = start, pathCost = 0f, totalEstimate = Estimate(start, end, range) });
            bestCosts[start] = 0f;

            while (open.Count > 0)
            {
                // take the open step with the lowest estimate; the first one found wins a tie
                int best = 0;
                for (int i = 1; i < open.Count; i++)
                {
                    if (open[i].totalEstimate < open[best].totalEstimate)
                    {
                        best = i;
                    }
                }
                OpenStep current = open[best];
                open.RemoveAt(best);

                // a place reached again by a dearer path was already searched from the cheaper one
                if (closed.Contains(current.step))
                {
                    continue;
                }
                closed.Add(current.step);

                if (current.step.DistanceTo(end) <= range)
                {
                    return new PathList(current.step, current.pathCost);
                }

                foreach (PathStep next in current.step.GetNextSteps())
                {
                    float pathCost = current.pathCost + next.cost;
                    float knownCost;
                    if (pathCost > maxCost || closed.Contains(next)
                        || (bestCosts.TryGetValue(next, out knownCost) && knownCost <= pathCost)
                        || !valid(next))
                    {
                        continue;
                    }
                    bestCosts[next] = pathCost;
                    open.Add(new OpenStep { step = next, pathCost = pathCost, totalEstimate = pathCost + Estimate(next, end, range) });
                }
            }
            return null;
        }

        // the least cost still to pay from step to come within range of end
        private static float Estimate(PathStep step, PathStep end, float range)
        {
            float distance = step.DistanceTo(end) - range;
            return distance > 0f ? distance : 0f;
        }
    }
}
