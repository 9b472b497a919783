/*
 * Drives a hostile spider that chases and shoots at the player. Pathfinding runs for the object's
 * life: each searchInterval it targets the player when within searchRange and otherwise sometimes
 * wanders. It then replaces the running MoveAlongPath coroutine with one on a fresh path. Movement
 * halts within interactRange, where Update starts AttackCoroutine, which fires one projectile and
 * blocks further attacks for attackCooldown seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class SpiderScript : MonoBehaviour
{
    public Animator animator;
    public float moveSpeed;
    public bool isMoving = false;
    public GameObject player;
    private Vector3 lastPlayerPosition;
    public float searchRange;
    public float interactRange;
    public float searchInterval;
    public GameObject attackPrefab;
    public float attackCooldown;
    public float attackDamage;
    public float attackLifetime;
    public float attackKnockback;
    private bool coolDown = false;
    private Coroutine currentPath;
    private Tilemap collisionMap;
    private Tilemap floorMap;
    public EntityScript entityScript;
    public List<TileBase> walkableObstacleTiles = new List<TileBase>();
    public List<TileBase> unwalkableFloorTiles = new List<TileBase>();

    void Attack()
    {
        int damage;
        // Rounds fractional damage at random so the average equals attackDamage. For example, 2.3
        // gives 3 when the roll is below 0.3, about 30% of the time, and 2 otherwise.
        if (Random.value >= attackDamage - Mathf.FloorToInt(attackDamage))
        {
            damage = Mathf.FloorToInt(attackDamage);
        }
        else
        {
            damage = Mathf.CeilToInt(attackDamage);
        }
        float speed = 20;
        GameObject attack = Instantiate(attackPrefab);
        attack.transform.position = transform.position;
        AttackScript attackScript = attack.GetComponent<AttackScript>();
        attackScript.damage = damage;
        attackScript.movementSpeed = speed;
        attackScript.lifeTime = attackLifetime;
        attackScript.knockback = attackKnockback;
        attackScript.targetPos = player.transform.position;
        attackScript.targetTag = "player";
        attackScript.source = this.gameObject;
    }
    /// <summary>
    /// StartCoroutine runs this at once up to its first yield, so coolDown is already true when
    /// Update returns and no second attack starts before the cooldown ends.
    /// </summary>
    IEnumerator AttackCoroutine()
    {
        Attack();
        coolDown = true;
        yield return new WaitForSeconds(attackCooldown);
        coolDown = false;
    }
    void Update()
    {
        if (Vector3.Distance(transform.position, player.transform.position) <= interactRange)
        {
            if (coolDown == false)
            {
                StartCoroutine(AttackCoroutine());
            }
        }
    }

    IEnumerator Pathfinding(Transform player)
    {
        TerrainScript terrainScript = Camera.main.gameObject.GetComponent<TerrainScript>();
        Vector3 targetPos = transform.position;
        while (true)
        {
            // Chasing overrides wandering: inside searchRange the target is the player's current
            // position every round.
            if (Vector3.Distance(transform.position, player.position) < searchRange)
            {
                targetPos = player.position;
                lastPlayerPosition = player.transform.position;
            }
            else if (Random.value < 0.1f)
            {
                targetPos = GetRandomPos();
                // i starts at 10 and must stay at most 10, so the body runs at most once, giving a
                // single redraw when the first pick is out of bounds.
                for (int i = 10; i <= 10 && !terrainScript.IsPositionWithinWorldBounds(targetPos); i++)
                {
                    Debug.Log("OUT OF BOUNDS");
                    targetPos = GetRandomPos();
                    if (i == 10)
                    {
                        Debug.Log("TEST WHILE LOOP TOO LONG");
                    }
                    // A spider whose redrawn target is still outside the world bounds is killed.
                    if (!terrainScript.IsPositionWithinWorldBounds(targetPos))
                        entityScript.SetHealth(0);
                }
            }
            if (currentPath != null)
            {
                StopCoroutine(currentPath);
                animator.SetBool("isMoving", false);
            }
            List<Vector3> path = PathfindingScript.CalculatePath(transform.position, targetPos, collisionMap, walkableObstacleTiles, floorMap, unwalkableFloorTiles, searchRange);
            if (path != null)
            {
                animator.SetBool("isMoving", true);
                currentPath = StartCoroutine(MoveAlongPath(path));
            }
            yield return new WaitForSeconds(searchInterval);
        }
    }

    /// <summary>
    /// Follows the path by the midpoints between consecutive points: for (0.5, 0.5) and (0.5, 1.5)
    /// the first goal is (0.5, 1.0). Stops within interactRange of the player, at the path's end or
    /// on death. Unlike the animal, the spider's sprite is never mirrored.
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
            transform.position = Vector3.MoveTowards(transform.position, nextPos, moveSpeed * Time.deltaTime);
            // A point counts as reached within one frame's step. The next midpoint, or the final
            // point alone, then becomes the goal.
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
        // These lookups come before Pathfinding starts, because Pathfinding, MoveAlongPath and
        // Update all read the player, and pathing also needs both tilemaps.
        player = GameObject.Find("Player");
        collisionMap = GameObject.Find("Grid/Layer2").GetComponent<Tilemap>();
        floorMap = GameObject.Find("Grid/Layer1").GetComponent<Tilemap>();
        StartCoroutine(Pathfinding(player.transform));
    }
    Vector3 GetRandomPos()
    {
        return new Vector3(transform.position.x + Random.Range(-searchRange, searchRange), transform.position.y + Random.Range(-searchRange, searchRange), transform.position.z);
    }
}
