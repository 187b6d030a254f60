// Stand-in for the A* Pathfinding Project (not its code): a graph of one-unit grid nodes over the
// XZ plane with nothing blocking it, so a path steps node by node, diagonally, then straight.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    public struct NNInfo
    {
        public Vector3 position;
    }

    public class AstarData
    {
        public static AstarData active { get; } = new AstarData();

        public NNInfo GetNearest(Vector3 position)
        {
            return new NNInfo { position = new Vector3(Mathf.Round(position.x), position.y, Mathf.Round(position.z)) };
        }
    }

    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            Vector3 from = AstarData.active.GetNearest(start).position;
            Vector3 to = AstarData.active.GetNearest(end).position;
            var path = new Path();
            path.vectorPath.Add(from);
            Vector3 node = from;
            while (node.x != to.x || node.z != to.z)
            {
                node = new Vector3(node.x + Math.Sign(to.x - node.x), from.y, node.z + Math.Sign(to.z - node.z));
                path.vectorPath.Add(node);
            }
            callback?.Invoke(path);
            return path;
        }
    }
}
