/*
 * Defines a named, fixed-damage action. UseSkill routes skillDamage through Unit.TakeDamage, so
 * invulnerability and the zero-HP clamp apply, and the death result is discarded.
 */
using UnityEngine;

public class Skill
{
    public string skillName;
    public int skillDamage;

    public Skill(string name, int damage)
    {
        skillName = name;
        skillDamage = damage;
        
    }

    public void UseSkill(Unit user, Unit target)
    {
        target.TakeDamage(skillDamage);
        Debug.Log(user.unitName + " used " + skillName + " on " + target.unitName + " dealing " + skillDamage + " damage!");

    }
}
