/*
 * Tracks an enemy's health and reacts to hits. TakeDamage lowers currentHealth and plays the hurt
 * trigger, and TakeKnockBack pushes the body away from the attacker. When health is at zero or
 * below, a death coroutine switches off the collider, this component, the parent EnemyAI and its
 * repeating path updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public Animator animator;
    public int maxHealth = 10;
    public int currentHealth;

    public Rigidbody2D rb2d;
    Vector2 knockBackDir;

    void Start()
    {
        currentHealth = maxHealth;
    }

    public void TakeDamage(int damage)
    {
        currentHealth -= damage;

        animator.SetTrigger("Hurt");

        if (currentHealth <= 0)
        {
            // Any hit that leaves currentHealth at zero or below starts the death coroutine.
            StartCoroutine(DieCorout());
        }
    }
    public void TakeKnockBack(float knockForce, Transform yourEntity)
    {
        // Direction runs from the attacker to this body, so a positive knockForce pushes the enemy
        // away. The push is added at once as an impulse.
        knockBackDir = (rb2d.transform.position - yourEntity.position).normalized;
        Vector2 knockBackTotal = knockBackDir * knockForce;
        rb2d.AddForce(knockBackTotal, ForceMode2D.Impulse);
    }
    IEnumerator DieCorout()
    {
        animator.SetBool("IsDead", true);

        // The collider is disabled at once if the enemy has nearly stopped after the killing
        // knockback, else one frame later.
        if (rb2d.velocity.magnitude < 0.25)
        {
            GetComponent<Collider2D>().enabled = false;
        }
        else { yield return 2; GetComponent<Collider2D>().enabled = false; }

        enabled = false;

        GetComponentInParent<EnemyAI>().CancelInvoke("UpdatePath");
        GetComponentInParent<EnemyAI>().enabled = false;
    }
}
