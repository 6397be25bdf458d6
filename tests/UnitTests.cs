/*
 * Checks Unit on its own, without loading a scene: inventory stacking and torch counting, skills
 * that must be unlocked before use, and damage, invulnerability and the healing cap. NewUnit gives
 * each unit its own TorchController.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UnitTests
{
    static Unit NewUnit(int hp)
    {
        Unit unit = new GameObject("Hero").AddComponent<Unit>();
        unit.unitName = "Hero";
        unit.maxHP = unit.currentHP = hp;
        unit.torchController = new GameObject("Torches").AddComponent<TorchController>();
        return unit;
    }

    [Fact]
    public void InventoryStacksItemsAndCountsTorches()
    {
        Unit unit = NewUnit(100);
        GameObject potion = new GameObject("Potion");
        GameObject torch = new GameObject("Torch") { tag = "Torch" };

        unit.AddItem(potion);
        unit.AddItem(potion);
        unit.AddItem(torch);
        unit.AddItem(torch);
        unit.AddItem("SCROLL OF HEALING");
        unit.AddItem("SCROLL OF HEALING");
        unit.AddItem("Torch");

        // Each GameObject added twice stacks into one inventory entry with a quantity of 2. The
        // two torch objects plus the "Torch" name make a torch count of 3.
        Assert.Equal(2, unit.inventory.Count);
        Assert.Equal(2, unit.inventory[0].quantity);
        // A name added twice is listed once.
        Assert.Equal(new[] { "SCROLL OF HEALING", "Torch" }, unit.items);
        Assert.Equal(3, unit.torchController.torchCount);
        Assert.True(unit.HasItem("SCROLL OF HEALING"));
        unit.RemoveItem("SCROLL OF HEALING");
        // One RemoveItem removes the name entirely.
        Assert.False(unit.HasItem("SCROLL OF HEALING"));
    }

    [Fact]
    public void SkillWorksOnlyOnceUnlocked()
    {
        StringWriter screen = new StringWriter();
        Engine.Output = screen;
        Unit hero = NewUnit(100);
        Unit goblin = NewUnit(100);
        goblin.unitName = "Goblin";
        hero.AddSkill(new Skill("Fireball", 30));

        hero.UseSkill("Fireball", goblin);
        Assert.Equal(100, goblin.currentHP);
        Assert.Contains("Skill Fireball is not unlocked yet!", screen.ToString());

        hero.UnlockSkill("Fireball");
        hero.UseSkill("Fireball", goblin);
        // Once unlocked, the 30-point Fireball takes the goblin from 100 to 70 HP.
        Assert.Equal(70, goblin.currentHP);
        Assert.Contains("Hero used Fireball on Goblin dealing 30 damage!", screen.ToString());
    }

    [Fact]
    public void DamageKillsAtZeroUnlessInvulnerableAndHealStopsAtMax()
    {
        Unit unit = NewUnit(50);

        unit.SetInvulnerability(true);
        // While invulnerable, neither kind of damage kills or lowers HP.
        Assert.False(unit.TakeDamage(80));
        Assert.False(unit.TakeSpecialDamage(80));
        Assert.Equal(50, unit.currentHP);

        unit.SetInvulnerability(false);
        Assert.False(unit.TakeSpecialDamage(30));
        unit.Heal(100);
        // A 30-point special leaves 20 HP, and a heal of 100 is capped at maxHP 50.
        Assert.Equal(50, unit.currentHP);
        Assert.True(unit.TakeDamage(80));
        // An 80-point hit on 50 HP returns true and stops HP at 0 rather than -30.
        Assert.Equal(0, unit.currentHP);
    }
}
