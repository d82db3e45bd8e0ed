using UnityEngine;

public class WeaponParent : MonoBehaviour
{
    public Vector2 dir;
    public Transform transformParent;
    public Animator weaponAnim;
    public SpriteRenderer childSprite;


    // Start is called before the first frame update
    void Start()
    {
        transformParent = GetComponent<Transform>();

        childSprite = GetComponentInChildren<SpriteRenderer>();

        weaponAnim = GetComponentInChildren<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Re-fetched every frame so the flip below targets whichever child sprite is current, e.g.
        // after the held weapon is swapped.
        childSprite = GetComponentInChildren<SpriteRenderer>();

        rotateWeapon();
        

    }

    //plays the appriorate weapons animations 
    public void PlayFireAnimations()
    {
        // Looked up on each call so the trigger reaches the current weapon's Animator.
        weaponAnim = GetComponentInChildren<Animator>();

        weaponAnim.SetTrigger("Fire"); //starts weapon animation
    }


    public void rotateWeapon()
    {
        //gets the direction from the weapon to the mouse and then finds the angle
        Vector2 difference = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
        // Atan2 returns -180..180 degrees, e.g. a cursor up and left gives 135.
        float rotZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        Quaternion rotation = Quaternion.AngleAxis(rotZ, Vector3.forward);
        transform.rotation = rotation;

        //flips the sprite when aiming towards the left side
        if (rotZ <= -90 || rotZ >= 90)
        {
          childSprite.flipY = true;
        }
        else
        {
             childSprite.flipY = false;
        }
    
       
    }

}
