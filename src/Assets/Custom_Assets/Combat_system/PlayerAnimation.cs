/*
 * Drives the player Animator from BattleSystem.state each frame. The attack, critattack, guard and
 * death bools are true only in PLAYERATTACK, PLAYERATTACKCRIT, PLAYERGUARD and LOST, so at most
 * one is on at a time and all are off in any other state. If no BattleSystem is found, no
 * parameter is touched.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    Animator m_Animator;

    BattleSystem battleSystem;

    // Start is called before the first frame update
    void Start()
    {
        m_Animator = gameObject.GetComponent<Animator>();
        // Looked up once, so a BattleSystem created after this Start is not picked up.
        battleSystem = FindObjectOfType<BattleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (battleSystem != null)
        {
            if (battleSystem.state == BattleState.PLAYERATTACK)
            {
                m_Animator.SetBool("attack", true);
            }
            else
            {
                m_Animator.SetBool("attack", false);
            }

            if (battleSystem.state == BattleState.PLAYERATTACKCRIT)
            {
                m_Animator.SetBool("critattack", true);
            }
            else
            {
                m_Animator.SetBool("critattack", false);
            }

            if (battleSystem.state == BattleState.PLAYERGUARD)
            {
                m_Animator.SetBool("guard", true);
            }
            else
            {
                m_Animator.SetBool("guard", false);
            }

            if (battleSystem.state == BattleState.LOST)
            {
                m_Animator.SetBool("death", true);
            }
            else
            {
                m_Animator.SetBool("death", false);
            }
        }
    }

}
