/*
 * Turns this object each frame to face the player while unLockRotater is set. EnemyAI clears the
 * flag during an attack, so the hit point stays where it was aimed.
 */
using UnityEngine;

public class EnemyHitParent : MonoBehaviour
{
    public Vector2 dir;
    public bool unLockRotater = true;

    public Transform transformParent;
    public Animator hurtAnim;
    public Transform target;

    void Start()
    {
        transformParent = GetComponent<Transform>();

        target = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void Update()
    {
        if (unLockRotater == true)
        {
            rotateHitBox();
        }

    }
    public void rotateHitBox()
    {
        Vector2 lookDir = target.position - transform.position;
        // Atan2 gives the angle from the +x axis, so a player straight above gives 90 degrees
        // about z.
        float rotation = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg;

        Quaternion rotate = Quaternion.AngleAxis(rotation, Vector3.forward);
        transform.rotation = rotate;
    }
}
