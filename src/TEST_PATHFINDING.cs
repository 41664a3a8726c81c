/*
 * This is a grid search between the start and goal transforms on the XZ plane, run as a coroutine
 * from Start. Positions are snapped to a grid of step size, each node spreads to eight neighbours,
 * and Physics.Linecast rejects moves that pass through colliders. Each round takes the lowest-f
 * node from open and moves it to closed. The search stops after 100 rounds, on an empty open list,
 * or when a node lies within size of the goal; in that last case parents are traced back and the
 * path is drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class TEST_PATHFINDING : MonoBehaviour
{
    private List<Node> closed;
    private List<Node> open;
    private List<Vector3> path;
    public Transform start;
    public Transform goal;
    private float size;

    /// <summary>
    /// size is both the grid step for rounding and neighbours and the distance at which the goal
    /// counts as reached.
    /// </summary>
    public TEST_PATHFINDING()
    {
        size = 2f;
    }

    public virtual IEnumerator Start()
    {
        var startTime = Time.time;
        closed = new List<Node>();
        open = new List<Node>();
        path = new List<Vector3>();
        var goalNode = new Node(RoundVector(goal.position), RoundVector(goal.position));
        var startNode = new Node(RoundVector(start.position), RoundVector(start.position));
        open.Add(startNode);
        var z = 0;
        while (z < 100)
        {
            // Sorting by f each round puts the cheapest node at open[0].
            open = open.OrderBy(x => x.f).ToList<Node>();
            closed = closed.OrderBy(x => x.f).ToList<Node>();
            // open is never empty here: it starts with the start node, and the loop breaks below
            // once it empties.
            var current = open[0];
            open.Remove(current);
            closed.Add(current);
            var adjacent = GetAdjacent(current);
            var lowestG = float.PositiveInfinity;
            for (var i = 0; i < adjacent.Length; i++)
            {
                if (!Contains(closed, adjacent[i]))
                {
                    // Linecast returns true when a collider lies between the two points, so that
                    // neighbour cannot be reached.
                    var blocked = Physics.Linecast(current.position, adjacent[i].position);
                    Debug.DrawLine(current.position, adjacent[i].position, Color.blue, 1);
                    if (!blocked)
                    {
                        if (!Contains(open, adjacent[i]))
                        {
                            // The parent position recorded here is what the backtrack below
                            // follows through closed.
                            adjacent[i].parent = current.position;
                            adjacent[i].Cost(goal.position);
                            open.Add(adjacent[i]);
                        }
                        else if (!(adjacent[i].g >= lowestG))
                        {
                            adjacent[i].parent = current.position;
                            adjacent[i].Cost(goal.position);
                            // Node is a struct: the cheaper route is written back to the stored node.
                            var stored = open.FindIndex(x => x.position == adjacent[i].position);
                            if (adjacent[i].g < open[stored].g) open[stored] = adjacent[i];
                        }
                    }
                }
            }
            // Orthogonal cells at distance 2 satisfy this test, but diagonal ones at about 2.83 do
            // not.
            if (Vector3.Distance(current.position, goalNode.position) <= size)
            {
                // The path is built backwards: goal, current, then each parent in turn.
                path.Add(goalNode.position);
                path.Add(current.position);
                var traced = current;
                var n = 0;
                // The start node's parent is its own position, so the trace settles there;
                // closed.Count steps bound the walk.
                while (n < closed.Count)
                {
                    traced = FindNode(closed, traced.parent);
                    path.Add(traced.position);
                    n++;
                }
                var p = 0;
                while (p < path.Count - 1)
                {
                    Debug.DrawLine(path[p], path[p + 1], Color.yellow, 100);
                    p++;
                }
                Debug.Log("Found goal.");
                break;
            }
            else
            {
                if (open.Count <= 0)
                {
                    Debug.Log("Could not find goal.");
                    break;
                }
                else
                {
                    // The coroutine pauses on rounds 0, 10, 20 and so on, spreading the search
                    // over frames.
                    if (z % 10 == 0)
                    {
                        yield return new WaitForSeconds(0.05f);
                    }
                }
            }
            z++;
        }
    }

    /// <summary>
    /// This is a linear scan with Unity's Vector3 ==, which allows tiny float differences;
    /// grid-aligned positions compare as equal.
    /// </summary>
    public virtual bool Contains(List<Node> list, Node node)
    {
        var found = default(bool);
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i].position == node.position)
            {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Returns the first node at that position, or default(Node) if none is found.
    /// </summary>
    public virtual Node FindNode(List<Node> list, Vector3 position)
    {
        var found = default(Node);
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i].position == position)
            {
                found = list[i];
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// The eight neighbours are at the same height, ordered from the +z row to the -z row, and each
    /// has node's position as parent.
    /// </summary>
    public virtual Node[] GetAdjacent(Node node)
    {
        var adjacent = new Node[8];
        adjacent[0] = new Node(node.position + new Vector3(-size, 0f, size), node.position);
        adjacent[1] = new Node(node.position + new Vector3(0f, 0f, size), node.position);
        adjacent[2] = new Node(node.position + new Vector3(size, 0f, size), node.position);
        adjacent[3] = new Node(node.position + new Vector3(-size, 0f, 0f), node.position);
        adjacent[4] = new Node(node.position + new Vector3(size, 0f, 0f), node.position);
        adjacent[5] = new Node(node.position + new Vector3(-size, 0f, -size), node.position);
        adjacent[6] = new Node(node.position + new Vector3(0f, 0f, -size), node.position);
        adjacent[7] = new Node(node.position + new Vector3(size, 0f, -size), node.position);
        return adjacent;
    }

    /// <summary>
    /// With size 2, x = 3.1 gives 1.55, rounded to 2, so 4; x = 2.9 gives 1.45, rounded to 1, so 2.
    /// vector is a struct copy, so the caller's value is unchanged.
    /// </summary>
    public virtual Vector3 RoundVector(Vector3 vector)
    {
        vector.x = Mathf.RoundToInt(vector.x / size) * size;
        vector.y = Mathf.RoundToInt(vector.y / size) * size;
        vector.z = Mathf.RoundToInt(vector.z / size) * size;
        return vector;
    }
}
