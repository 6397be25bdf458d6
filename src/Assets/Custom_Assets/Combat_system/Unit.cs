/*
 * Holds one combatant's stats, HP and MP, along with its item names, inventory stacks, skills and
 * unlock flags. BattleSystem reads the damage values and defence and calls TakeDamage, Heal and
 * ManaUse. Start fixes critdamage, rolls damage once and adds a Torch item.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    public string unitName;

    public int unitLevel;

    public int damage;
    public int critdamage;
    public int specdamage;
    public int defence;
    public int speed;

    public int maxHP;
    public int currentHP;

    public bool isPlayer = false;

    public int maxMP;

    public int currentMP;

    public List<string> items = new List<string>();

    public List<InventoryItem> inventory = new List<InventoryItem>();

    public TorchController torchController;

    private int powerChargeDamageBonus = 0;

    private bool isInvulnerable = false;

    private Dictionary<string, bool> unlockedSkills = new Dictionary<string, bool>();

    public List<Skill> skills = new List<Skill>();

    void Start()
    {
        // The cast truncates, so damage 100 gives 145. This is derived before CalculateDamage
        // rolls damage, so it follows the unrolled inspector value.
        critdamage = (int)(1.45 * damage);
        // AddItem("Torch") below calls torchController, so every Unit needs one assigned.
        CalculateDamage();
        AddItem("Torch");
    }

    /// <summary>
    /// Picks one of five multipliers with equal chance, since the integer Random.Range excludes its
    /// upper bound. It adds and then clears powerChargeDamageBonus and overwrites damage. For
    /// example, 50 at 1.2 gives 60, and a later 0.8 gives 48.
    /// </summary>
    public void CalculateDamage()
    {
        float[] multipliers = { 0.8f, 0.9f, 1.0f, 1.1f, 1.2f };

        int randomIndex = Random.Range(0, multipliers.Length);
        float selectedMultiplier = multipliers[randomIndex];


        damage = Mathf.RoundToInt((damage + powerChargeDamageBonus) * selectedMultiplier);
        powerChargeDamageBonus = 0;
        
    }

    /// <summary>
    /// Torch-tagged objects also add to the torch count. Entries are matched by object reference,
    /// so adding the same object again only increases its quantity.
    /// </summary>
    public void AddItem(GameObject item)
    {
        if (item.CompareTag("Torch"))
        {
            torchController.AddTorches(1);
        }

        // Check if the item already exists in the inventory
        foreach (InventoryItem inventoryItem in inventory)
        {
            if (inventoryItem.item == item)
            {
                // If the item exists, increase its quantity
                inventoryItem.quantity++;
                return; // Exit the method since item quantity is already incremented
            }
        }

        // If the item doesn't exist, add it to the inventory with quantity 1
        inventory.Add(new InventoryItem(item, 1));
    }

    /// <summary>
    /// The list keeps each name once. Even so, "Torch" adds a torch to the controller on every
    /// call.
    /// </summary>
    public void AddItem(string itemName)
    {
        if (!items.Contains(itemName))
        {
            items.Add(itemName);
        }

        if (itemName == "Torch")
        {
            torchController.AddTorches(1);
        }
    }


    public void RemoveItem(string itemName)
    {
        if (items.Contains(itemName))
        {
            items.Remove(itemName);
        }
    }

    public bool HasItem(string itemName)
    {
        foreach (string item in items)
        {
            if (item == itemName)
                return true;
        }
        return false;
    }

    public void SetInvulnerability(bool invulnerable)
    {
        isInvulnerable = invulnerable;
    }

    /// <summary>
    /// Returns true when this hit brings HP to 0 or below, clamping HP at 0. While invulnerable,
    /// nothing changes and false is returned. A negative value raises HP without the maxHP cap.
    /// </summary>
    public bool TakeDamage(int dmg)
    {
        if (isInvulnerable)
        {
            // The unit is invulnerable, so damage won't be taken
            return false;
        }

        currentHP -= dmg;

        if (currentHP <= 0)
        {
            currentHP = 0;
            return true; // Unit is dead
        }

        return false; // Unit is not dead
    }

    /// <summary>
    /// Follows the same rules as TakeDamage.
    /// </summary>
    public bool TakeSpecialDamage(int specdmg)
    {
        if (isInvulnerable)
        {
            // The unit is invulnerable, so damage won't be taken
            return false;
        }

        currentHP -= specdmg;

        if (currentHP <= 0)
        {
            currentHP = 0;
            return true; // Unit is dead
        }

        return false; // Unit is not dead
    }

    /// <summary>
    /// Capped at maxHP: 90 of 100 plus 35 gives 100.
    /// </summary>
    public void Heal(int amount)
    {
        currentHP += amount;

        if (currentHP > maxHP)
            currentHP = maxHP;
    }

    /// <summary>
    /// Only the upper bound is clamped, so a negative amount restores MP up to maxMP.
    /// </summary>
    public void ManaUse(int amount)
    {
        currentMP -= amount;

        if (currentMP > maxMP)
            currentMP = maxMP;
    }


    public void AddSkill(Skill skill)
    {
        skills.Add(skill);
    }

    public void RemoveSkill(Skill skill)
    {
        skills.Remove(skill);
    }

    /// <summary>
    /// Needs both an unlock flag and a skill of that name in the list. The first match is used, and
    /// a name that is unlocked but not in the list is silently ignored.
    /// </summary>
    public void UseSkill(string skillName, Unit target)
    {
        if (IsSkillUnlocked(skillName))
        {
            
            Skill skill = skills.Find(s => s.skillName == skillName);
            if (skill != null)
            {
                skill.UseSkill(this, target);
            }
            
        }
        else
        {
            Debug.Log("Skill " + skillName + " is not unlocked yet!");
        }
    }


    public bool IsSkillUnlocked(string skillName)
    {
        // A name that was never unlocked returns false.
        return unlockedSkills.ContainsKey(skillName) && unlockedSkills[skillName] == true;
    }

    public void UnlockSkill(string skillName)
    {
        if (!unlockedSkills.ContainsKey(skillName))
        {
            unlockedSkills.Add(skillName, true);
        }
        else
        {
            unlockedSkills[skillName] = true;
        }
    }


}
