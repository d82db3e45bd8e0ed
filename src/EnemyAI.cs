/*
 * Drives an enemy that chases the player along Seeker paths and lunges at them. Start caches
 * components and starts replanning every half second through UpdatePath and OnPathComplete. While
 * no attack runs, FixedUpdate pushes the body toward each waypoint. Each frame, Update raycasts
 * for line of sight against the Colliders layer. When the player is visible, in sight and the
 * cooldown is over, it picks the long or close attack coroutine by distance. Both coroutines set
 * isAttacking and canAttack, which pause movement and block new attacks, and they lock the hitbox
 * rotator for the swing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class EnemyAI : MonoBehaviour
{
    bool canAttack = true;
    [Header("State Bools")]
    
    bool isAttacking;
    bool reachedEndOfPath = false;
    [SerializeField] bool playerLOS = true;
    bool playerVisibility;
    bool unlockRotaterParent;
    bool isMoving;
    [SerializeField] bool debugButton;

    [Header("Pathfinding Variables")]
    public Transform target;
    Path path;
    int currentWaypoint = 0;
    Seeker seeker;
    Rigidbody2D rb2d;
    Vector2 direction;
    public Vector2 force;
    public float speed = 200f;
    public float nextWaypointDistance = 3f;
    public Transform enemyGFX;
    GameObject player;
    [Header("Attack Long Variables")]
    public float attackForce;
    public float attackRange;
    [SerializeField] float hitboxSize = 0.2f;
    public float attackTTP = 0.2f;
    public float attackTime;
    public float attackCoolDown;
    [SerializeField] Transform E_attackPoint;
    private Animator enemyAnimator;
    Vector2 attackDir;
    [SerializeField] LayerMask E_playerLayers;
    Transform entity;
    [Header("Attack Short Variables")]
    [SerializeField] int E_attackDamage = 2;
    [SerializeField] float E_force = 10f;
    [SerializeField] float attackForceClose;
    [SerializeField] float attackRangeClose;
    [SerializeField] float attackTTPClose = 0.1f;
    public float e_KnockTime = 1f;
    LayerMask colliderLayerMask;

    void Awake()
    {//called and finishes before Start
        player = GameObject.FindGameObjectWithTag("Player");
        target = player.GetComponent<Transform>();
    }
    void Start()
    {
        // Child 1 holds the EnemyHitParent rotator, and its first child is the point the hit
        // circle is centred on.
        E_attackPoint = transform.GetChild(1).GetChild(0);
        player = GameObject.FindGameObjectWithTag("Player");
        target = player.GetComponent<Transform>();
        // GetComponentInChildren checks this object first, so enemyGFX is this object's own
        // Transform, and GetChild calls on it index this object's children.
        enemyGFX = GetComponentInChildren<Transform>();
        seeker = GetComponent<Seeker>();
        rb2d = GetComponent<Rigidbody2D>();
        enemyAnimator = enemyGFX.GetComponent<Animator>();
        E_playerLayers = LayerMask.GetMask("Player");
        colliderLayerMask = LayerMask.GetMask("Colliders");
        // The invoke is only scheduled here, so the StartPath below asks for the first path, and
        // UpdatePath skips while the Seeker is still busy with it.
        InvokeRepeating("UpdatePath", 0f, 0.5f);
        seeker.StartPath(rb2d.position, target.position, OnPathComplete);
        StartCoroutine(DetectPlayer());
    }

    /// <summary>
    /// Runs once from Start. A hidden player or a blocked line of sight only logs, and target stays
    /// on the player, since the chase and the attacks check visibility and line of sight themselves.
    /// </summary>
    IEnumerator DetectPlayer()
    {
        if (player.GetComponent<PlayerCombatDynamic>().isVisible == true && playerLOS == true)
        {
            Debug.Log("Player detected");
            target = GameObject.FindGameObjectWithTag("Player").GetComponent<Transform>();
        }
        else if (player.GetComponent<PlayerCombatDynamic>().isVisible == false || playerLOS == false)
        {
            Debug.Log("Player Null");
        }


        yield return new WaitForFixedUpdate();
    }
    public void UpdatePath()
    {
        // No new path is asked for while the player is hidden, so the enemy keeps following the
        // last path it had.
        if (player.GetComponent<PlayerCombatDynamic>().isVisible == false)
        {
            return;
        }

        // IsDone is false while a request is pending, so a search in progress is never replaced by
        // a new one.
        if (seeker.IsDone())
        {
            seeker.StartPath(rb2d.position, target.position, OnPathComplete);
        }
    }
    void OnPathComplete(Path p)
    {
        // A failed search is dropped, and the old path and waypoint index stay as they were.
        if (!p.error)
        {
            path = p;
            currentWaypoint = 0;
        }
    }

    void FixedUpdate()
    {
        if (isAttacking == false)
        {
            if (path == null)
            {
                return;
            }
            // Past the last waypoint the enemy stops pushing until OnPathComplete delivers a new
            // path and resets currentWaypoint.
            if (currentWaypoint >= path.vectorPath.Count)
            {
                reachedEndOfPath = true;
                return;
            }
            else
            {
                reachedEndOfPath = false;
            }

            direction = ((Vector2)path.vectorPath[currentWaypoint] - rb2d.position).normalized;
            // Inside FixedUpdate, deltaTime is the physics step, so with speed 200 and a 0.02 s
            // step the force is 4 along the unit direction.
            force = direction * speed * Time.deltaTime;

            rb2d.AddForce(force);


            // A waypoint within nextWaypointDistance counts as reached, so the enemy turns toward
            // the next one before arriving on top of it.
            if (Vector2.Distance(rb2d.position, path.vectorPath[currentWaypoint]) < nextWaypointDistance)
            {
                currentWaypoint++;
            }
        }
    }

    /// <summary>
    /// For example, attackTTP 0.2, attackTime 0.5 and attackCoolDown 1 give a hit check at 0.2 s,
    /// movement again at 0.5 s and a new attack allowed from 1.5 s. The first wait is in real time,
    /// so it ignores Time.timeScale.
    /// </summary>
    IEnumerator Attack()
    {
        Debug.Log("Attack Long Enum");
        isMoving = false;
        canAttack = false;

        isAttacking = true;
        enemyGFX.GetChild(0).GetComponent<Animator>().SetTrigger("Attack");
        // Locking the rotator keeps the hit point aimed where it was when the lunge began, instead
        // of following the player.
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = false;

        // The aim is taken once, and the impulse adds to whatever velocity the chase left.
        attackDir = (target.position - enemyGFX.position).normalized;
        Vector2 attackTotal = attackDir * attackForce;
        rb2d.AddForce(attackTotal, ForceMode2D.Impulse);

        yield return new WaitForSecondsRealtime(attackTTP);

        Attack(E_attackDamage, E_force, hitboxSize, E_playerLayers, E_attackPoint, enemyGFX, e_KnockTime);

        yield return new WaitForSeconds(attackTime - attackTTP);

        isAttacking = false;
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = true;

        yield return new WaitForSeconds(attackCoolDown);
        canAttack = true;
        isMoving = true;
    }
    /// <summary>
    /// Same sequence as the long attack, with attackForceClose and attackTTPClose, so the hit check
    /// comes sooner. Damage, hitbox, attackTime and cooldown are shared.
    /// </summary>
    IEnumerator CloseAttack()
    {
        Debug.Log("Attack Close Enum");

        isMoving = false;
        canAttack = false;
        isAttacking = true;
        enemyGFX.GetChild(0).GetComponent<Animator>().SetTrigger("Attack");
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = false;

        attackDir = (target.position - enemyGFX.position).normalized;
        Vector2 attackTotal = attackDir * attackForceClose;
        rb2d.AddForce(attackTotal, ForceMode2D.Impulse);

        yield return new WaitForSeconds(attackTTPClose);

        Attack(E_attackDamage, E_force, hitboxSize, E_playerLayers, E_attackPoint, enemyGFX, e_KnockTime);

        yield return new WaitForSeconds(attackTime - attackTTPClose);

        isAttacking = false;
        transform.GetChild(1).GetComponent<EnemyHitParent>().unLockRotater = true;

        yield return new WaitForSeconds(attackCoolDown);
        canAttack = true;
        isMoving = true;
    }
    /// <summary>
    /// Parameters shadow the fields of the same name. Every collider on E_playerLayers inside the
    /// circle is hit, and each one must carry PlayerCombatDynamic, since its result is used
    /// unchecked.
    /// </summary>
    public void Attack(int E_attackDamage, float E_force, float hitboxSize, LayerMask E_playerLayers, Transform E_attackPoint, Transform entity, float e_KnockTime)
    {
        Collider2D[] playerHitBox = Physics2D.OverlapCircleAll(E_attackPoint.position, hitboxSize, E_playerLayers);
        foreach (Collider2D playerBox in playerHitBox)
        {
            Debug.Log("We hit " + playerBox.name);
            playerBox.GetComponent<PlayerCombatDynamic>().TakeDamagePLAYER(E_attackDamage);
            playerBox.GetComponent<PlayerCombatDynamic>().TakeKnockBackPLAYER(E_force, entity, e_KnockTime);
        }
    }
    void Update()
    {
        // Line of sight is recomputed every frame and read by the attack check and the gizmo.
        playerLOS = CheckLOS(enemyGFX, target, colliderLayerMask);

        if (Input.GetKeyDown(KeyCode.N))
        {
            debugButton = true;
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            debugButton = false;
        }


        // Blend is the difference of the two distances from the world origin. Speed is the squared
        // distance between them, so 3 units apart gives 9.
        enemyGFX.GetComponentInChildren<Animator>().SetFloat("Blend", target.position.magnitude - enemyGFX.position.magnitude);
        enemyGFX.GetComponentInChildren<Animator>().SetFloat("Speed", (target.position - enemyGFX.position).sqrMagnitude);



        // canAttack stays false from the start of an attack coroutine until its cooldown ends, so
        // only one attack runs at a time.
        if (canAttack == true && player.GetComponent<PlayerCombatDynamic>().isVisible == true && playerLOS == true)
        {
            float distance = Vector2.Distance(enemyGFX.position, target.position);

            // At exactly attackRangeClose the long attack wins, and beyond attackRange nothing
            // starts. With attackRange 3 and attackRangeClose 1, 2 units picks the long attack and
            // 0.5 the close one.
            if (distance <= attackRange && distance >= attackRangeClose)
            {
                StartCoroutine(Attack());

            }
            else if (distance <= attackRangeClose)
            {
                StartCoroutine(CloseAttack());
            }
        }
    }
    /// <summary>
    /// Only colliders on the given mask can block the ray; any hit along the segment means no line
    /// of sight.
    /// </summary>
    public bool CheckLOS(Transform origin, Transform target, LayerMask colliderLayerMask)
    {
        Vector2 directionLOS = (target.position - origin.position).normalized;
        float targetDistance = Vector2.Distance(origin.position, target.position);
        RaycastHit2D hit = Physics2D.Raycast(origin.position, directionLOS, targetDistance, colliderLayerMask);

        if (hit.collider != null)
        {
            return false;
        }
        else { return true; }
    }

    void OnDrawGizmosSelected()
    {
        // Drawn only for a selected enemy, after N is pressed and until M is pressed.
        if (debugButton == true)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(enemyGFX.position, attackRange);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(E_attackPoint.position, hitboxSize);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(enemyGFX.position, attackRangeClose);

            if (playerLOS == true && player.GetComponent<PlayerCombatDynamic>().isVisible == true)
            {
                Debug.DrawLine(enemyGFX.position, target.position, Color.magenta);
            }
        }

    }
}
