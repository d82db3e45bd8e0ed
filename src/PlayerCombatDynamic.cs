/*
 * Runs the player character: move input, melee and ranged attacks, weapon switching, a cycle of
 * target layers, a dash, a smoke bomb and taking hits. Update gathers input and sets moveSpeed
 * from whichever attack or smoke state is playing, and FixedUpdate moves the body with
 * MovePosition. Coroutines set isDashing, isKnocked and isSmokeBombing, which pause that input and
 * movement. Enemies call TakeDamagePLAYER and TakeKnockBackPLAYER, arrows receive their settings
 * from RangedAttack, and smoke bombs set isVisible, which enemies read to decide whether to chase
 * or attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCombatDynamic : MonoBehaviour
{
    [Header("Character Components")]
    [SerializeField] Animator animator;
    [SerializeField] Transform attackPoint;
    Transform playerTransform;
    public Rigidbody2D rb2d;

    [Header("Weapon GameObjects")]
    public GameObject weaponMelee;
    public GameObject weaponRanged;
    [Header("Weapon Animators")]
    public Animator weaponAnimRanged;
    public Animator weaponAnim;

    [Header("Ranged Attack Variables")]
    [SerializeField] GameObject bulletPrefab;
    float nextRangedAttackTime;
    float rangedVelocity = 2f;
    int arrowDamage = 5;
    float arrowKnockForce = 1000f;
    float attackRateRanged = 2f;

    [Header("Melee Attack Variables")]
    [SerializeField] float attackRange = 0.5f;
    public int attackDamage = 1;
    [SerializeField] float attackRate = 2f;
    public float nextAttackTime;
    public float force = 10f;
    [Header("Mask Cycler: Current Layer")]
    public LayerMask enemyLayers;
    [Header("State Check Bools")]
    public bool isMelee = true;
    public bool isRanged;
    public bool canDash = true;
    public bool isAttacking;
    public bool isDashing;
    public bool isVisible = true;
    public bool isSmokeBombing;
    public bool isKnocked;
    public bool canSmoke = true;
    [Header("Player Movement Defaults")]
    public float moveSpeed;
    public float moveSpeedDefault = 3.5f;
    public float lungeDistance;
    public float lungeDistanceRanged = 1.5f;
    public float lungeDistanceSmokeBomb = 1f;
    Vector2 moveInput;


    float directionV;
    float directionH;
    [Header("Dash Movemements")]
    public float dashForce = 500f;
    public float dashTime = 0.25f;
    public float dashCooldown = 1f;

    Vector2 knockBackDir;
    [Header("Smoke Bomb Variables")]
    public GameObject smokeBombPrefab;
    public float smokeCooldown = 10f;
    public float smokeTime;
    [Header("HP")]
    public int maxHealth = 10;
    public int currentHealth;

    void Start()
    {
        currentHealth = maxHealth;
        isMelee = true;
        playerTransform = GetComponent<Transform>();
    }

    void Update()
    {
        // The attack point is looked up again every frame through the first-child chain, so it is
        // whichever object sits at that place in the hierarchy.
        attackPoint = playerTransform.GetChild(0).GetChild(0).GetChild(0);
        // While dashing or knocked back, attacks, weapon switching, layer cycling and new move
        // input are skipped, and moveInput keeps its last value. The smoke key below is still
        // read.
        if (!isDashing && !isKnocked)
        {
            if (Time.time >= nextAttackTime)
            {
                // Weapon switching is read only when at least one attack is off cooldown.
                SwitchWeapons();
                meleeWeaponAtt();
            }

            if (Time.time >= nextRangedAttackTime)
            {
                SwitchWeapons();
                rangedWeaponAtt();
            }

            CombatLayerController();

            weaponAnim = weaponMelee.GetComponentInChildren<Animator>();
            weaponAnimRanged = weaponRanged.GetComponentInChildren<Animator>();

            moveInput.x = Input.GetAxisRaw("Horizontal");
            moveInput.y = Input.GetAxisRaw("Vertical");

            animator.SetFloat("Horizontal", moveInput.x);
            animator.SetFloat("Vertical", moveInput.y);
            animator.SetFloat("Speed", moveInput.sqrMagnitude);

            // An attack animation replaces the walk speed with a lunge speed, and melee wins if
            // both play. The smoke bomb applies only when neither attack plays. For example,
            // lungeDistanceRanged 1.5 replaces the default 3.5 while the ranged attack plays.
            if (weaponAnim.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack"))
            {
                moveSpeed = lungeDistance;
            }
            else if (weaponAnimRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack"))
            {
                moveSpeed = lungeDistanceRanged;
            }
            else if (isSmokeBombing)
            {
                moveSpeed = lungeDistanceSmokeBomb;
            }
            else
            {
                moveSpeed = moveSpeedDefault;
            }

            if (Input.GetKeyDown(KeyCode.Space) && canDash == true)
            {
                StartCoroutine(Dash());
            }
        }
        // R is read even while dashing or knocked back; SmokeBomb itself refuses during a dash or
        // an active smoke.
        if (Input.GetKeyDown(KeyCode.R) && !isAttacking && canSmoke == true)
        {
            StartCoroutine(SmokeBomb());
        }
    }

    void FixedUpdate()
    {
        // Dash and knockback set rb2d.velocity directly, so MovePosition is skipped until they end
        // and does not override it.
        if (isDashing || isKnocked)
        {
            return;
        }
        // Normalizing keeps diagonal speed equal to straight speed, so input (1,1) becomes about
        // (0.71,0.71).
        moveInput.Normalize();
        // With moveSpeed 3.5 and a 0.02 s step, the body moves 0.07 units per physics step.
        rb2d.MovePosition(rb2d.position + moveInput * moveSpeed * Time.fixedDeltaTime);
    }
    IEnumerator Dash()
    {
        // No dash starts while either weapon plays its attack.
        if (!weaponAnim.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack") && !weaponAnimRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack"))
        {
            canDash = false;
            isDashing = true;
            // Velocity is raw input times dashForce times the physics step, so dashForce 500 and a
            // 0.02 s step give 10 units per second on each pressed axis. With no movement key
            // held, the velocity is zero but the cooldown still applies.
            rb2d.velocity = new Vector2(moveInput.x * dashForce * Time.fixedDeltaTime, moveInput.y * dashForce * Time.fixedDeltaTime);
            yield return new WaitForSeconds(dashTime);
            // Movement resumes after dashTime, and canDash stays false for dashCooldown more.
            isDashing = false;
            yield return new WaitForSeconds(dashCooldown);
            canDash = true;
        }
        else
        {
            canDash = true;
            StopCoroutine(Dash());
        }
    }

    /// <summary>
    /// Key 1 shows the melee weapon and key 2 the ranged one. isMelee and isRanged are kept
    /// opposite, so only one attack method fires on a click. If both keys go down in the same
    /// frame, ranged wins, since it is checked last.
    /// </summary>
    void SwitchWeapons()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            weaponMelee.SetActive(true);
            weaponRanged.SetActive(false);
            isMelee = true;
            isRanged = false;
            weaponAnim = weaponMelee.GetComponentInChildren<Animator>();
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            weaponMelee.SetActive(false);
            weaponRanged.SetActive(true);
            isMelee = false;
            isRanged = true;
            weaponAnim = weaponRanged.GetComponentInChildren<Animator>();
        }
    }

    void meleeWeaponAtt()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0) && isMelee == true && isRanged == false)
        {
            Attack(attackDamage, force, attackRange, enemyLayers, attackPoint, playerTransform);
            GetComponentInChildren<WeaponParent>().PlayFireAnimations();
            // attackRate is attacks per second, so 2 puts the next allowed time 0.5 s later.
            nextAttackTime = Time.time + 1f / attackRate;
        }
    }

    void rangedWeaponAtt()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0) && isMelee == false && isRanged == true)
        {
            RangedAttack();
            GetComponentInChildren<WeaponParent>().PlayFireAnimations();
            nextRangedAttackTime = Time.time + 1f / attackRateRanged;
        }
    }
    /// <summary>
    /// E steps the target layer A to B to C to A, and Q steps A to C to B to A. Any other mask,
    /// including one with several layers, resets to A.
    /// </summary>
    void CombatLayerController()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            if (enemyLayers.value == LayerMask.GetMask("Combat A"))
            {
                enemyLayers = LayerMask.GetMask("Combat B");
            }
            else if (enemyLayers.value == LayerMask.GetMask("Combat B"))
            {
                enemyLayers = LayerMask.GetMask("Combat C");
            }
            else
            {
                enemyLayers = LayerMask.GetMask("Combat A");
            }
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            if (enemyLayers.value == LayerMask.GetMask("Combat A"))
            {
                enemyLayers = LayerMask.GetMask("Combat C");
            }
            else if (enemyLayers.value == LayerMask.GetMask("Combat C"))
            {
                enemyLayers = LayerMask.GetMask("Combat B");
            }
            else
            {
                enemyLayers = LayerMask.GetMask("Combat A");
            }
        }
    }

    /// <summary>
    /// Parameters shadow the fields of the same name. Only colliders on the current combat layer
    /// are hit, and knockback is taken from the player's position.
    /// </summary>
    void Attack(int attackDamage, float force, float attackRange, LayerMask enemyLayers, Transform attackPoint, Transform playerTransform)
    {
        directionV = animator.GetFloat("Vertical");
        directionH = animator.GetFloat("Horizontal");

        if (isMelee == true)
        {
            Collider2D[] enemyHits = Physics2D.OverlapCircleAll(attackPoint.position, attackRange, enemyLayers);
            foreach (Collider2D enemyHit in enemyHits)
            {
                Debug.Log("We hit" + enemyHit.name);
                // Each collider found must carry an Enemy component.
                enemyHit.GetComponent<Enemy>().TakeDamage(attackDamage);
                enemyHit.GetComponent<Enemy>().TakeKnockBack(force, playerTransform);
            }
        }
    }

    void RangedAttack()
    {
        // Start does not run inside Instantiate, so TakeArrowInfo sets the speed before
        // CorvoArrow's Start reads it. The arrow flies along the attack point's right axis.
        GameObject bullet = Instantiate(bulletPrefab, attackPoint.position, attackPoint.rotation);
        bullet.GetComponent<CorvoArrow>().TakeArrowInfo(rangedVelocity, enemyLayers, arrowDamage, arrowKnockForce);
    }
    IEnumerator SmokeBomb()
    {
        // Refused while an attack plays, during a dash or while a smoke is active. Movement slows
        // to lungeDistanceSmokeBomb for smokeTime, and a new bomb is allowed smokeCooldown after
        // that.
        if (!weaponAnim.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack") && !weaponAnimRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack") && !isDashing && !isSmokeBombing)
        {
            canSmoke = false;
            isSmokeBombing = true;
            animator.SetTrigger("SmokeToss");
            Instantiate(smokeBombPrefab, playerTransform.position, playerTransform.rotation);
            yield return new WaitForSeconds(smokeTime);
            isSmokeBombing = false;
            yield return new WaitForSeconds(smokeCooldown);
            canSmoke = true;
        }
        else
        {
            canSmoke = true;
            StopCoroutine(Dash());
        }
    }

    public void TakeDamagePLAYER(int damage)
    {
        // Any hit that leaves currentHealth at zero or below starts the death coroutine.
        currentHealth -= damage;

        animator.SetTrigger("Hurt");

        if (currentHealth <= 0)
        {
            StartCoroutine(DieCoroutPLAYER());
        }
    }


    public void TakeKnockBackPLAYER(float knockForce, Transform yourEntity, float knockTime)
    {
        Debug.Log("Player Took Knock back " + knockForce + "..." + yourEntity);
        // Direction runs from the attacker to the player, so a positive knockForce pushes the
        // player away.
        knockBackDir = (rb2d.transform.position - yourEntity.position).normalized;
        Vector2 knockBackTotal = knockBackDir * knockForce;
        StartCoroutine(KnockPlayer(knockBackTotal, yourEntity, knockTime));
    }
    /// <summary>
    /// Velocity is set once, scaled by the physics step, so force 10 and a 0.02 s step give 0.2
    /// units per second. isKnocked then blocks input and MovePosition for knockTime.
    /// </summary>
    IEnumerator KnockPlayer(Vector2 knockBackTotal, Transform yourEntity, float knockTime)
    {
        isKnocked = true;
        rb2d.velocity = new Vector2(knockBackTotal.x * Time.fixedDeltaTime, knockBackTotal.y * Time.fixedDeltaTime);
        yield return new WaitForSeconds(knockTime);
        isKnocked = false;
    }

    IEnumerator DieCoroutPLAYER()
    {
        animator.SetBool("IsDead", true);

        // The collider is switched off at once if the body is nearly still, below 0.25 units per
        // second, else one frame later.
        if (rb2d.velocity.magnitude < 0.25)
        {
            GetComponent<Collider2D>().enabled = false;
        }
        else { yield return 2; GetComponent<Collider2D>().enabled = false; }

        // Disabling stops Update and FixedUpdate, so input and movement end, but other scripts can
        // still call the public methods.
        enabled = false;
    }

    void OnDrawGizmosSelected()
    {
        // attackPoint can be unset before the first Update, and then nothing is drawn.
        if (attackPoint == null)
        {
            return;
        }

        Gizmos.DrawWireSphere(attackPoint.position, attackRange);
    }
}
