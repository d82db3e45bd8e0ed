// A small working replacement for the A* Pathfinding Project's Seeker and Path, not that library:
// a shortest-path search on a grid of small cells, with only the members that EnemyAI calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
    }

    public class Seeker : MonoBehaviour
    {
        // The layers whose colliders block the way, set by the scene; the cells' size, and how far
        // the searched box reaches beyond start and end.
        public LayerMask obstacleLayers;
        const float cellSize = 0.25f, margin = 3f;

        // A search ends within StartPath, so none is ever pending.
        public bool IsDone() => true;

        /// <summary>
        /// Finds the shortest way over cells with 8 neighbours each, around the cells that lie
        /// within a cell's size of an obstacle, and calls back with a path from start to end, or
        /// with error set when there is none.
        /// </summary>
        public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            float left = Math.Min(start.x, end.x) - margin, bottom = Math.Min(start.y, end.y) - margin;
            int columns = (int)((Math.Abs(start.x - end.x) + 2 * margin) / cellSize), rows = (int)((Math.Abs(start.y - end.y) + 2 * margin) / cellSize);
            (int x, int y) CellOf(Vector3 point) => ((int)((point.x - left) / cellSize), (int)((point.y - bottom) / cellSize));
            Vector3 Center((int x, int y) cell) => new Vector3(left + (cell.x + 0.5f) * cellSize, bottom + (cell.y + 0.5f) * cellSize, 0);

            (int x, int y) from = CellOf(start), to = CellOf(end);
            var blocked = new Dictionary<(int, int), bool>();
            var cost = new Dictionary<(int, int), float> { [from] = 0 };
            var cameFrom = new Dictionary<(int, int), (int, int)>();
            var open = new PriorityQueue<(int x, int y), float>();
            open.Enqueue(from, 0);
            while (open.TryDequeue(out var cell, out _) && cell != to)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        (int x, int y) next = (cell.x + dx, cell.y + dy);
                        if (next.x < 0 || next.y < 0 || next.x > columns || next.y > rows || next == cell)
                        {
                            continue;
                        }
                        if (!blocked.TryGetValue(next, out bool isBlocked))
                        {
                            blocked[next] = isBlocked = next != to && Physics2D.OverlapCircleAll(Center(next), cellSize, obstacleLayers).Length > 0;
                        }
                        float nextCost = cost[cell] + (dx != 0 && dy != 0 ? 1.4142f : 1f);
                        if (!isBlocked && (!cost.TryGetValue(next, out float known) || nextCost < known))
                        {
                            cost[next] = nextCost;
                            cameFrom[next] = cell;
                            open.Enqueue(next, nextCost + Vector2.Distance(new Vector2(next.x, next.y), new Vector2(to.x, to.y)));
                        }
                    }
                }
            }

            var path = new Path { error = !cost.ContainsKey(to) };
            if (!path.error)
            {
                path.vectorPath.Add(end);
                for (var cell = cameFrom.GetValueOrDefault(to, from); cell != from; cell = cameFrom[cell])
                {
                    path.vectorPath.Insert(0, Center(cell));
                }
                path.vectorPath.Insert(0, start);
            }
            callback(path);
        }
    }
}
