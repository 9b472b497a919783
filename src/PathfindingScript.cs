/*
 * Finds a walkable route between two world points on a tile grid. CalculatePath builds a square of
 * Nodes around the start from the obstacle and floor tilemaps, runs AStar over them with four-way
 * moves, and turns the Node stack back into world positions at cell centres. AStar sets each
 * Node's parent link, and GetPath follows those links back to the start. Nodes are rebuilt on
 * every call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public static class PathfindingScript
{
    public static List<Vector3> CalculatePath(Vector3 currentPos, Vector3 targetPos, Tilemap obstacleMap, List<TileBase> walkableObstacleTiles, Tilemap floorMap, List<TileBase> unwalkableFloorTiles, float range)
    {
        if (Vector3.Distance(currentPos, targetPos) <= range)
        {
            int extentOfPath = Mathf.CeilToInt(range);
            List<Node> nodeList = new List<Node>();
            Vector3Int currentCell = obstacleMap.WorldToCell(currentPos);
            Vector3Int targetCell = obstacleMap.WorldToCell(targetPos);
            // Node positions are local to a grid starting at the offset, so world cell x maps to x
            // - xOffset. For currentCell (10, 4) and range 3, the offset is (7, 1) and the start
            // lands at (3, 3). The loops then cover x 6 to 13 and y 0 to 7, which is 2 * extent +
            // 2 cells per side.
            int xOffset = currentCell.x - extentOfPath;
            int yOffset = currentCell.y - extentOfPath;

            for (int x = (currentCell.x - extentOfPath) - 1; x < currentCell.x + extentOfPath + 1; x++)
            {
                for (int y = (currentCell.y - extentOfPath) - 1; y < currentCell.y + extentOfPath + 1; y++)
                {
                    Vector3Int currentPosition = new Vector3Int(x, y, 0);
                    TileBase currentObstacleTile = obstacleMap.GetTile(currentPosition);
                    // A cell is walkable when it has no obstacle tile, or its obstacle tile is
                    // listed as walkable, and its floor tile is not listed as unwalkable. An empty
                    // floor cell counts as walkable unless null is in that list.
                    if (currentObstacleTile == null || walkableObstacleTiles.IndexOf(currentObstacleTile) != -1)
                    {
                        TileBase currentFloorTile = floorMap.GetTile(currentPosition);
                        if (unwalkableFloorTiles.IndexOf(currentFloorTile) != -1)
                        {
                            nodeList.Add(new Node(new Vector2Int(x - xOffset, y - yOffset), false));
                        }
                        else
                        {
                            nodeList.Add(new Node(new Vector2Int(x - xOffset, y - yOffset), true));
                        }
                    }
                    else
                    {
                        nodeList.Add(new Node(new Vector2Int(x - xOffset, y - yOffset), false));
                    }
                }
            }
            Node startNode = new Node(new Vector2Int(currentCell.x - xOffset, currentCell.y - yOffset), true);
            Node endNode = new Node(new Vector2Int(targetCell.x - xOffset, targetCell.y - yOffset), true);
            Node toRemove = new Node(endNode.pos, false);
            if (nodeList.Contains(toRemove))
            {
                nodeList.Remove(toRemove);
            }

            Stack<Node> path = AStar(nodeList, startNode, endNode);
            List<Vector3> vectorPath = new List<Vector3>();
            while (path.Count > 0)
            {
                // Popping gives the start first. Each node is shifted back by the offset and to
                // the cell centre, so local (4, 3) with offset (7, 1) becomes (11.5, 4.5).
                Vector3 pathNode = new Vector3(path.Peek().pos.x + 0.5f + xOffset, path.Peek().pos.y + 0.5f + yOffset, 0);

                path.Pop();
                vectorPath.Add(pathNode);
            }
            return vectorPath;
        }
        else
        {
            return null;
        }
    }
    public static Stack<Node> AStar(List<Node> nodeList, Node startNode, Node endNode)
    {
        List<Node> openList = new List<Node>();
        List<Node> closedList = new List<Node>();

        openList.Add(startNode);
        startNode.CalculateCosts(startNode, endNode);
        Node currentNode;
        do
        {
            // Picks the current node by scanning the open list. A later entry replaces the
            // candidate only if its f is not larger and its h is strictly smaller, so ties on h
            // keep the earlier one.
            currentNode = openList[0];

            for(int i = 1; i < openList.Count; i++)
            {
                if(openList[i].f < currentNode.f || openList[i].f == currentNode.f)
                {
                    if(openList[i].h < currentNode.h)
                    {
                        currentNode = openList[i];
                    }
                }
            }

            // The goal test goes by position, because nodes reached through neighbours are
            // nodeList objects, not endNode.
            if (currentNode.pos == endNode.pos)
            {
                return currentNode.GetPath();
            }

            openList.Remove(currentNode);
            closedList.Add(currentNode);

            foreach(Node Neighbour in currentNode.GetNeighbours(nodeList))
            {
                if(closedList.Contains(Neighbour) == false)
                {
                    // Here g is the straight-line distance from the start, not the walked length,
                    // so a cell's f is the same however it is reached.
                    Neighbour.CalculateCosts(startNode, endNode);
                    if(Neighbour.f < currentNode.f || openList.Contains(Neighbour) == false)
                    {
                        Neighbour.parent = currentNode;
                        if(openList.Contains(Neighbour) == false)
                        {
                            openList.Add(Neighbour);
                        }
                    }
                }
            }
        } while (openList.Count != 0);

        // If the open list empties without reaching the end, the returned path leads to the last
        // node examined instead.
        return currentNode.GetPath();
        
    }
}
[System.Serializable]
public class Node
{
    public Vector2Int pos;
    public bool isWalkable;
    public float h;
    public float g;
    public float f;
    public Node parent;

    public Node(Vector2Int _pos, bool _isWalkable)
    {
        pos = _pos;
        isWalkable = _isWalkable;
    }
    public void CalculateCosts(Node startNode, Node endNode)
    {
        h = Vector2Int.Distance(pos, endNode.pos);
        g = Vector2Int.Distance(pos, startNode.pos);
        f = g + h;
    }
    /// <summary>
    /// Pushes this node and then each parent in turn, so the start ends up on top and pops first.
    /// </summary>
    public Stack<Node> GetPath()
    {
        Stack<Node> path = new Stack<Node>();
        path.Push(this);
        Node currentNode = this;
        while (currentNode.parent != null)
        {
            if (currentNode.parent != null)
            {
                path.Push(currentNode.parent);
            }
            currentNode = currentNode.parent;
        }
        return path;
    }
    /// <summary>
    /// Returns four-way neighbours only: the walkable nodes one step left, right, down or up. Each
    /// is found by a linear scan of nodeList, so diagonal moves never occur.
    /// </summary>
    public List<Node> GetNeighbours(List<Node> nodeList)
    {
        List<Node> Neighbours = new List<Node>();
        for (int x = -1; x <= 1; x++)
        {
            if (x != 0)
            {
                foreach (Node xNode in nodeList)
                {
                    if (xNode.pos.x == pos.x + x && xNode.pos.y == pos.y && xNode.isWalkable == true)
                    {
                        Neighbours.Add(xNode);
                        break;
                    }
                }
            }
        }
        for (int y = -1; y <= 1; y++)
        {
            if (y != 0)
            {
                foreach (Node yNode in nodeList)
                {
                    if (yNode.pos.x == pos.x && yNode.pos.y == pos.y + y && yNode.isWalkable == true)
                    {
                        Neighbours.Add(yNode);
                        break;
                    }
                }
            }
        }
        return Neighbours;
    }
}
