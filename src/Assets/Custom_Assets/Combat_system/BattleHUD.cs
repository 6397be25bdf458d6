/*
 * Writes a unit's name, current HP and current MP into three UI text fields, and SetHP and SetMP
 * can also refresh one value on its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleHUD : MonoBehaviour
{
    public Text nameText;
    public Text hpText;
    public Text mpText;

    // Show the unit's name, HP and MP
    public void SetHUD(Unit unit)
    {
        nameText.text = unit.unitName;
        SetHP(unit.currentHP);
        SetMP(unit.currentMP);
    }

    public void SetHP(int hp)
    {
        hpText.text = "HP: " + hp;
    }

    public void SetMP(int mp)
    {
        mpText.text = "MP: " + mp;
    }
}
