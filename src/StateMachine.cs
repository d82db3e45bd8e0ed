using UnityEngine;

/// <summary>
/// Tracks whether a melee or ranged attack animation is playing by checking the "Corvo_Attack"
/// state name.
/// </summary>
public class StateMachine : MonoBehaviour
{
    [SerializeField] Animator animatorRanged;
    [SerializeField] Animator animatorMelee;
    public bool isMelee = true;
    public bool isRanged;
    public bool isAttacking;
    public bool isDashing;

    // Update is called once per frame
    void Update()
    {
        // True while either weapon plays its attack, false otherwise.
        isAttacking = animatorMelee.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack") || animatorRanged.GetCurrentAnimatorStateInfo(0).IsName("Corvo_Attack");
    }
}
