using Pathfinding;
using Pathfinding.Util;
using valriren;

using UnityEngine;

/// <summary>
/// 动态完成寻路
/// </summary>
public class DynamicPath : ABPath {
    /// <summary>
    /// Used three ways: the wall clearance demanded of searched triangles, the radius of the
    /// end-node lookup, and the end-point correction, whose step is half of it.
    /// </summary>
    public float searchRadius = 20;

    //搜索的时候是否需要限制半径
    public RadiusNNConstraint raidusNNConstraint = RadiusNNConstraint.Default;

    public DynamicPath() : base() {
    }

    /// <summary>
    /// 更换起始点,和重新设置动态路径的终点
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    public void reSetup(Vector3 startPos, Vector3 endPos) {
        UpdateStartEnd(startPos, endPos);
    }

    /// <summary>
    /// Instances come from PathPool and go back to it in Recycle, so a reused path goes through
    /// Reset rather than starting fresh.
    /// </summary>
    public static DynamicPath ConstructDynamic(Vector3 start, Vector3 end, OnPathDelegate callback = null) {
        var p = PathPool<DynamicPath>.GetPath();
        p.Setup(start, end, callback);
        return p;
    }

    protected override void Recycle() {
        PathPool<DynamicPath>.Recycle(this);
    }

    /// <summary>
    /// A target reached with a node other than endNode must be a GridNode, or this throws. The end
    /// point is then snapped onto that node, nearest to originalEndPoint.
    /// </summary>
    private void CompletePathWith(GraphNode node) {
        if (endNode != node) {
            GridNode gridNode = node as GridNode;

            if (gridNode == null) {
                throw new System.Exception("Some path is not cleaning up the flag1 field. This is a bug.");
            }

            endPoint = gridNode.ClosestPointOnNode(originalEndPoint);
            endNode = node;
        }

        CompleteState = PathCompleteState.Complete;
    }

    /// <summary>
    /// Opens the neighbours of one triangle. A neighbour that fails AstarUtil.checkRaidus with
    /// searchRadius is never opened, unless the current node or the neighbour carries flag2. Those
    /// edges take the special connection cost instead, so a unit can still leave or reach a node
    /// that lies close to a wall.
    /// </summary>
    private void OpenTriangleRadius(TriangleMeshNode node, Path path, PathNode pathNode, PathHandler handler) {
        if (node == null) {
            return;
        }

        if (node.connections == null) {
            return;
        }
        //是否是起点,只有起点做特殊处理
        bool is_start = pathNode.flag2;
        //反向处理邻接点
        for (int i = node.connections.Length - 1; i >= 0; i--) {
            TriangleMeshNode other = node.connections[i] as TriangleMeshNode;

            if (!path.CanTraverse(other)) {
                continue;
            }

            PathNode otherPN = handler.GetPathNode((GraphNode)other);

            // Skipping the parent avoids relaxing the edge that was just used to get here.
            if (otherPN == pathNode.parent) {
                continue;
            }

            uint tmpCost = node.connectionCosts[i];

            if (is_start || otherPN.flag2) {
                tmpCost = path.GetConnectionSpecialCost(node, other, tmpCost);
            } else {
                if (!AstarUtil.checkRaidus(other, searchRadius)) {
                    continue;
                }
            }
            // A pathID from an older search means the node has not been seen in this one, so it is
            // initialised and pushed to the heap.
            if (otherPN.pathID != handler.PathID) {
                otherPN.node = other;
                otherPN.parent = pathNode;
                otherPN.pathID = handler.PathID;
                otherPN.cost = tmpCost;

                otherPN.H = path.CalculateHScore(other);
                other.UpdateG(path, otherPN);

                handler.PushNode(otherPN);
            } else {
                // A cheaper route through the current node re-parents the neighbour and pushes the
                // new G down its subtree.
                if (pathNode.G + tmpCost + path.GetTraversalCost(other) < otherPN.G) {
                    otherPN.cost = tmpCost;

                    otherPN.parent = pathNode;
                    other.UpdateRecursiveG(path, otherPN, handler);
                }
                //Or if the path from the other node to this one is better than the one already used
                else if (otherPN.G + tmpCost + path.GetTraversalCost(node) < pathNode.G && other.ContainsConnection(node)) {
                    // This reverse relaxation is only valid when the neighbour links back to this
                    // node.
                    pathNode.parent = otherPN;
                    pathNode.cost = tmpCost;

                    node.UpdateRecursiveG(path, pathNode, handler);
                }
            }
        }
    }

    /// <summary>
    /// Prepare overwrites the constraint's area, radius and flags, so a pooled path has to start
    /// again from the defaults.
    /// </summary>
    public override void Reset() {
        base.Reset();
        raidusNNConstraint = RadiusNNConstraint.Default;
    }

    /// <summary>
    /// 计算合理的终点
    /// </summary>
    /// <param name="node"></param>
    /// <param name="endPos"></param>
    /// <returns></returns>
    Vector3 checkTriangleEndPoint(TriangleMeshNode node, Vector3 endPos) {
        // The end point is left unchanged for a null node, for an interior triangle with three
        // links, or when no edge is within searchRadius. Otherwise it walks from endPos toward the
        // midpoint of the longest edge shared with a neighbour. It takes the first step that is
        // farther than searchRadius from every other edge. Example: radius 20 gives steps of 10,
        // up to 300 away; if no step qualifies, endPos is kept.
        Vector3 res_end = endPos;

        if (node == null) {
            return res_end;
        }

        //内部的三角形无需校正终点
        if (node.connections.Length == 3) {
            return res_end;
        }
        //寻找最大的边
        int[] tags = new int[node.GetVertexCount()];

        for (int i = 0; i < tags.Length; i++) {
            tags[i] = -1;
        }

        for (int i = 0; i < node.connections.Length; i++) {
            TriangleMeshNode other = node.connections[i] as TriangleMeshNode;

            if (other == null) {
                continue;
            }

            int v = node.SharedEdge(other);
            // A tagged edge is shared with a neighbour, so it is open and not a wall.
            tags[v] = 1;
        }

        Vector3 findEdgePoint = Vector3.zero;
        float maxEdge = -1;
        int fid = -1;

        bool findInRaidus = false;
        //先找到离点最近的一个最大边内部符合条件的一个点
        for (int j = 0, v = node.GetVertexCount(); j < v; j++) {
            int i = j;
            int nexti = (i + 1) % v;
            Vector3 dv0 = (Vector3)node.GetVertex(i);
            Vector3 dv1 = (Vector3)node.GetVertex(nexti);
            float tmp_d = Vector3.Distance(dv0, dv1);

            // Only open edges can become the target edge.
            if (maxEdge < tmp_d) {
                if (tags[j] != -1) {
                    maxEdge = tmp_d;
                    findEdgePoint = ((dv1 - dv0) / 2) + dv0;
                    fid = j;
                }
            }

            float a = 0;
            Vector3 pos2Line = UtilMath.point2Line(endPos, dv0, dv1, out a);
            float curDistance = Vector3.Distance(pos2Line, endPos);

            if (searchRadius > curDistance) {
                findInRaidus = true;
            }
        }

        if (!findInRaidus) {
            return res_end;
        }
        // 代价小  计算量太大
        int searchNum = 30;
        float dis = 0;
        float step = searchRadius / 2;
        Vector3 temn = (findEdgePoint - endPos).normalized;

        for (int k = 0; k < searchNum; k++) {
            bool isFind = false;
            dis += step;
            Vector3 testpos = endPos + temn * dis;

            for (int i = 0; i < node.GetVertexCount(); i++) {
                // The target edge is left out of the clearance test because moving across it leads
                // into the neighbour.
                if (i == fid) {
                    continue;
                }
                int j = i;
                int nexti = (j + 1) % node.GetVertexCount();
                Vector3 dv0 = (Vector3)node.GetVertex(j);
                Vector3 dv1 = (Vector3)node.GetVertex(nexti);

                float angle = 0f;
                Vector3 pos2Line = UtilMath.point2Line(testpos, dv0, dv1, out angle);
                float curDistance = Vector3.Distance(pos2Line, testpos);

                if (searchRadius > curDistance) {
                    isFind = true;
                    break;
                }
            }

            if (!isFind) {
                res_end = testpos;
                break;
            }
        }

        return res_end;
    }

    public override void Prepare() {
        raidusNNConstraint.tags = enabledTags;

        // Request a node search
        NNInfo startNNInfo = AstarPath.active.GetNearest(startPoint, raidusNNConstraint, startHint);

        var pr = raidusNNConstraint;

        if (pr != null) {
            pr.SetStart(startNNInfo.node);
        }
        // Tell the NNConstraint which node was found as the start node
        // Move the start point to the closest point on the node

        startPoint = startNNInfo.clampedPosition;
        startIntPoint = (Int3)startPoint;
        startNode = startNNInfo.node;

        if (startNode == null) {
            Error();
            LogError("Couldn't find a close node to the start point");
            return;
        }

        if (!startNode.Walkable) {
            Error();
            LogError("The node closest to the start point is not walkable");
            return;
        }

        // The end node must be walkable, in the start node's area, and inside searchRadius;
        // distance and tag limits are off.
        if (hasEndPoint) {
            raidusNNConstraint.area = (int)startNNInfo.node.Area;
            raidusNNConstraint.walkable = true;
            raidusNNConstraint.constrainArea = true;
            raidusNNConstraint.constrainDistance = false;
            raidusNNConstraint.constrainTags = false;
            raidusNNConstraint.constrainWalkability = true;
            raidusNNConstraint.radius = searchRadius;
            // Find the node closest to the end point
            NNInfo endNNInfo = AstarPath.active.GetNearest(endPoint, raidusNNConstraint);
            //根据终点校正终点的位置
            endPoint = checkTriangleEndPoint(endNNInfo.node as TriangleMeshNode, endNNInfo.clampedPosition);
            // Move the end point to the node
            endNode = endNNInfo.node;

            if (startNode == null && endNode == null) {
                Error();
                LogError("Couldn't find close nodes to the start point or the end point");
                return;
            }

            if (endNode == null) {
                Error();
                LogError("Couldn't find a close node to the end point");
                return;
            }

            if (!endNode.Walkable) {
                Error();
                LogError("The node closest to the end point is not walkable");
                return;
            }

            // Make sure the target node is in the same area as the start node
            if (startNode.Area != endNode.Area) {
                Error();
                LogError("There is no valid path to the target (start area: " + startNode.Area + ", target area: " + endNode.Area + ")");
                return;
            }

            // flag1 marks the end node; CalculateStep stops when it pops a node that has it.
            if (!EndPointGridGraphSpecialCase(endNNInfo.node)) {
                // Put the end node in a special path node which will not be "pushed" into the "open" priority queue until all normal nodes are processed
                // We do this because we don't really know the heuristic values for the end node, until we have determined which path we should use
                // because the heuristics depend on the end point and which graph we end up on
                hTarget = (Int3)endPoint;
                hTargetNode = endNode;
                pathHandler.GetPathNode(endNode).flag1 = true;
            }
        }
    }

    /// <summary>
    /// Calculates the path until it is complete or no nodes are left to search.
    /// </summary>
    public override void CalculateStep(long targetTick) {
        // targetTick is never read, so the whole search runs in one call.
        int counter = 0;

        // Continue to search as long as we haven't encountered an error and we haven't found the target
        while (CompleteState == PathCompleteState.NotCalculated) {
            searchedNodes++;

            // If the current node is the target node then the path is finished
            /*
             * 不关闭当前节点,保持Flag1 核实寻路是否是完整寻路
             */
            if (currentR.flag1) {
                CompletePathWith(currentR.node);
                break;
            }

            // The node with the lowest H so far becomes the result when calculatePartial allows a
            // partial path.
            if (currentR.H < partialBestTarget.H) {
                partialBestTarget = currentR;
            }
            //open the neighbours of that node
            OpenTriangleRadius(currentR.node as TriangleMeshNode, this, currentR, pathHandler);

            // Any nodes left to search?
            if (pathHandler.HeapEmpty()) {
                Error();
                LogError("Searched whole area but could not find target");
                return;
            }

            // Select the node with the lowest F score and remove it from the open list
            // You can view F scores as an estimate for how good the node is
            // F score is calculated as the cost it took to get to that point (g value) plus a heuristic
            // which for example could be the straight distance to the target (or in
            // some cases the distance to the closest node to the target that we have seen so far)
            // A* will work perfectly well without a heuristic (setting it to zero for all nodes)
            // but it will search more nodes than needed.
            currentR = pathHandler.PopNode();

            // This guard only applies after 500 iterations of this call. It trips once the total
            // number of searched nodes passes 1,000,000.
            if (counter > 500) {
                if (searchedNodes > 1000000) {
                    throw new System.Exception("Probable infinite loop. Over 1,000,000 nodes searched");
                }
            }

            counter++;
        }

        if (CompleteState == PathCompleteState.Complete) {
            Trace(currentR);
        } else if (calculatePartial && partialBestTarget != null) {
            CompleteState = PathCompleteState.Partial;
            Trace(partialBestTarget);
        }
    }
}
