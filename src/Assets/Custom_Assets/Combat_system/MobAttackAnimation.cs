/*
 * Mirrors BattleSystem.state into the enemy Animator each frame. The Attack, Death and Attackspec
 * bools are true only in ENEMYTURN, WON and ENEMYSPEC respectively, so every other state clears
 * all three. The BattleSystem is looked up once in Start, and if none is found, Update changes
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MobAttackAnimation : MonoBehaviour
{
    Animator m_Animator;

    BattleSystem battleSystem;

    // Start is called before the first frame update
    void Start()
    {
        m_Animator = gameObject.GetComponent<Animator>();
        battleSystem = FindObjectOfType<BattleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (battleSystem != null)
        {
            if (battleSystem.state == BattleState.ENEMYTURN)
            {
                m_Animator.SetBool("Attack", true);
            }
            else
            {
                m_Animator.SetBool("Attack", false);
            }

            if (battleSystem.state == BattleState.WON)
            {
                m_Animator.SetBool("Death", true);
            }
            else
            {
                m_Animator.SetBool("Death", false);
            }

            if (battleSystem.state == BattleState.ENEMYSPEC)
            {
                m_Animator.SetBool("Attackspec", true);
            }
            else
            {
                m_Animator.SetBool("Attackspec", false);
            }
        }
    }

}
