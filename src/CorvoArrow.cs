using UnityEngine;

/// <summary>
/// Arrow that flies along its local right axis and damages the first Enemy it enters.
/// </summary>
public class CorvoArrow : MonoBehaviour
{
    int arrowDamage;
    float arrowSpeed;
    LayerMask enemyLayers;
    public Rigidbody2D rb2d;
    float arrowKnockBack;
    public Transform arrowTransform;
    bool hasHit;
    // Start is called before the first frame update
    void Start()
    {
        arrowTransform = GetComponent<Transform>();
        // Speed must be set through TakeArrowInfo before Start runs, or the arrow keeps a speed of
        // zero.
        rb2d.velocity = transform.right * arrowSpeed;
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        Enemy enemyHit = other.GetComponent<Enemy>();

        // Only an Enemy on one of the target layers is hit, and only the first, since Destroy waits
        // for the end of the frame.
        if (enemyHit != null && !hasHit && (enemyLayers.value & 1 << other.gameObject.layer) != 0)
        {
            hasHit = true;
            enemyHit.TakeDamage(arrowDamage);
            enemyHit.TakeKnockBack(arrowKnockBack, arrowTransform);
            Destroy(gameObject);
        }
        // Objects tagged Colliders, such as walls, also destroy the arrow.
        if (other.gameObject.CompareTag("Colliders"))
        {
            Destroy(gameObject);
        }

    }

    public void TakeArrowInfo(float arrowVelocityTaken, LayerMask enemyLayersTaken, int arrowHurt, float arrowKnockForce)
    {
        arrowSpeed = arrowVelocityTaken;
        enemyLayers = enemyLayersTaken;
        arrowDamage = arrowHurt;
        arrowKnockBack = arrowKnockForce;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
