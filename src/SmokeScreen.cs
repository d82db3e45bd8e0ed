using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Smoke bomb placed at the player's position; hides the player while they stand inside its radius
/// and removes itself when the fuse ends.
/// </summary>
public class SmokeScreen : MonoBehaviour
{
    [SerializeField] public float smokeRadius = 0.8f;
    public float fuse = 20f;
    [SerializeField] Transform bombTransform;
    [SerializeField] GameObject player;
    private Collider2D playerCollider;
    private int i;
    private bool hidesPlayer;

    void Start()
    {
        bombTransform = gameObject.GetComponent<Transform>();
        player = GameObject.FindGameObjectWithTag("Player");
        playerCollider = player.GetComponent<Collider2D>();
        StartCoroutine(WaitAndDestroy());
    }
    private void Update()
    {
        // Starts a fresh check every frame rather than running one long loop, so visibility
        // follows the overlap result frame by frame.
        StartCoroutine(SmokeGrenade());
    }
    private IEnumerator SmokeGrenade()
    {
        Collider2D[] smokeDetector = Physics2D.OverlapCircleAll(bombTransform.position, smokeRadius, LayerMask.GetMask("Player"));
        // With i left at zero this is true when no player collider is inside the circle, which
        // makes the player visible again if this bomb hid them, so it undoes no other bomb's hiding.
        if (smokeDetector.Length < i + 1 || smokeDetector[i] == null)
        {
            if (hidesPlayer)
            {
                player.GetComponent<PlayerCombatDynamic>().isVisible = true;
                hidesPlayer = false;
            }
            yield return new WaitForSeconds(1f);
        }
        // Exactly one player collider inside the radius hides the player; enemies read isVisible
        // to decide whether to chase.
        if (smokeDetector.Length == 1)
        {
            player.GetComponent<PlayerCombatDynamic>().isVisible = false;
            hidesPlayer = true;
            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return 0;
        }
    }
    private IEnumerator WaitAndDestroy()
    {
        // Visibility is restored before the bomb is destroyed if this bomb hides the player, so
        // the end of the fuse never strands the player hidden nor shows them in another bomb.
        yield return new WaitForSeconds(fuse);
        if (hidesPlayer)
        {
            player.GetComponent<PlayerCombatDynamic>().isVisible = true;
        }
        Destroy(gameObject);
    }
    void OnDrawGizmosSelected()
    {
        if (transform == null)
        {
            return;
        }
        Gizmos.DrawWireSphere(bombTransform.position, smokeRadius);
    }
}
