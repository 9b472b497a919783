/*
 * Wanders an animal over the tilemap. Start finds the player and both tile layers and starts
 * Pathfinding. Each searchInterval, Pathfinding may pick a random target, gets a cell path from
 * PathfindingScript and swaps the running MoveAlongPath coroutine for one on the new path.
 * currentPath holds that single movement coroutine, which moves the transform each frame and sets
 * the animator's isMoving flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class AnimalScript : MonoBehaviour
{
    public Animator animator;
    public float defaultMoveSpeed;
    public float moveSpeed;
    public bool isMoving = false;
    public GameObject player;
    private Vector3 lastPlayerPosition;
    public float searchRange;
    public float interactRange;
    public float searchInterval;
    public Vector3 scale;
    private Coroutine currentPath;
    private Tilemap collisionMap;
    private Tilemap floorMap;
    public EntityScript entityScript;
    public List<TileBase> walkableObstacleTiles = new List<TileBase>();
    public List<TileBase> unwalkableFloorTiles = new List<TileBase>();
    Coroutine PathfindingRoutine;


    IEnumerator Pathfinding(Transform player)
    {
        TerrainScript terrainScript = Camera.main.gameObject.GetComponent<TerrainScript>();
        Vector3 targetPos = transform.position;
        while (true)
        {
            // There is a 10% chance per round of a new wander target, redrawn up to 100 times
            // while it lies outside the world bounds. Otherwise the old target is pathed to again.
            if (Random.value < 0.1f)
            {
                targetPos = GetRandomPos();
                int attempts = 0;
                while (!terrainScript.IsPositionWithinWorldBounds(targetPos) && attempts < 100)
                {
                    attempts++;
                    if (attempts == 100)
                    {
                        Debug.Log("TEST WHILE LOOP TOO LONG");
                    }
                    targetPos = GetRandomPos();
                    Debug.Log("OUT OF BOUNDS");
                }
            }
            if (currentPath != null)
            {
                StopCoroutine(currentPath);
                animator.SetBool("isMoving", false);
            }
            // CalculatePath gives null for targets beyond searchRange. GetRandomPos draws from a
            // square, so an offset of (4, 4) with searchRange 5 is 5.66 away, and the animal stays
            // put this round.
            List<Vector3> path = PathfindingScript.CalculatePath(transform.position, targetPos, collisionMap, walkableObstacleTiles, floorMap, unwalkableFloorTiles, searchRange);
            if (path != null)
            {
                currentPath = StartCoroutine(MoveAlongPath(path));
            }
            yield return new WaitForSeconds(searchInterval);
        }
    }
    /// <summary>
    /// Aims at the midpoint between the first two path points, which cuts corners: for (0.5, 0.5)
    /// and (1.5, 0.5) the first goal is (1.0, 0.5). Ends when the player is within interactRange,
    /// the path runs out or the entity is dead.
    /// </summary>
    IEnumerator MoveAlongPath(List<Vector3> path)
    {
        Vector3 nextPos;
        if (path.Count >= 2)
        {
            nextPos = path[0] + ((path[1] - path[0]) / 2);
        }
        else
        {
            nextPos = path[0];
        }
        while (Vector3.Distance(transform.position, player.transform.position) >= interactRange && path.Count > 0 && entityScript.isDead == false)
        {
            if (Vector3.Distance(transform.position, nextPos) > 0)
            {
                animator.SetBool("isMoving", true);
            }
            // Mirrors the sprite with a negative x scale while heading right; scale holds the
            // unmirrored size.
            if(nextPos.x > transform.position.x)
            {
                transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
            }
            else
            {
                transform.localScale = new Vector3(scale.x, scale.y, scale.z);

            }
            transform.position = Vector3.MoveTowards(transform.position, nextPos, (moveSpeed) * Time.deltaTime);
            // A point counts as reached within one frame's step. The front point is then dropped,
            // and the next midpoint, or the last point alone, becomes the goal.
            if (Vector3.Distance(transform.position, nextPos) <= (moveSpeed) * Time.deltaTime)
            {
                path.RemoveAt(0);
                if (path.Count >= 2)
                {
                    nextPos = path[0] + ((path[1] - path[0]) / 2);
                }
                else if (path.Count == 1)
                {
                    nextPos = path[0];
                }
            }
            if (Vector3.Distance(transform.position, nextPos) == 0)
            {
                animator.SetBool("isMoving", false);
            }
            yield return null;
        }
    }
    void Start()
    {
        player = GameObject.Find("Player");
        collisionMap = GameObject.Find("Grid/Layer2").GetComponent<Tilemap>();
        floorMap = GameObject.Find("Grid/Layer1").GetComponent<Tilemap>();
        PathfindingRoutine = StartCoroutine(Pathfinding(player.transform));
    }
    Vector3 GetRandomPos()
    {
        return new Vector3(transform.position.x + Random.Range(-searchRange, searchRange), transform.position.y + Random.Range(-searchRange, searchRange), transform.position.z);
    }
}
