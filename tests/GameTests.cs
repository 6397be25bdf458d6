/*
 * Plays the example game end to end. Each test starts a scene through Game.Start, seeds Random,
 * sends typed commands through Game.Command and checks the text written to Engine.Output. Play
 * gives each run a fresh StringWriter, so a second Play in one test starts a new transcript, while
 * Then keeps writing to the current one and returns all of it. AssertInOrder checks that lines
 * appear in order, and Number reads a random value from the transcript so later expectations can
 * reuse it. The tests rely on shared static state, so the assembly attribute in UnitTests turns
 * off parallel runs.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Each job played through the example's scenes and the stand-in's frame loop, as typed commands
public class GameTests
{
    // Seeds for Random whose draws take each path that a test asserts
    const int Seed = 8, CritSeed = 7;
    /// <summary>
    /// xUnit makes a new instance for each test, so setting seed affects only the later Play calls
    /// in that test.
    /// </summary>
    int seed = Seed;
    StringWriter screen;

    string Play(string scene, params string[] commands)
    {
        Engine.Output = screen = new StringWriter();
        Game.Start(scene);
        // Random is seeded after Start has run its first frame, so the seeded draws begin with the
        // commands.
        Random.InitState(seed);
        return Then(commands);
    }

    string Then(params string[] commands)
    {
        foreach (string command in commands)
            Game.Command(command);
        // This returns the whole transcript since Play, not only the new part. Single counts and
        // Substring(shown.Length) rely on that.
        return screen.ToString();
    }

    // Each line shows, after the one before it
    static void AssertInOrder(string shown, params string[] lines)
    {
        int at = 0;
        foreach (string line in lines)
        {
            // Each match must come straight after "] ", which anchors the expected text at the
            // start of an output entry. Setting at to found + 1 means the same text expected twice
            // needs two separate occurrences.
            int found = shown.IndexOf("] " + line, at);
            Assert.True(found >= 0, "missing after position " + at + ": " + line + "\n" + shown);
            at = found + 1;
        }
    }

    static int Number(string shown, string pattern)
    {
        // With no match, Groups[1].Value is empty and int.Parse throws, which fails the test.
        return int.Parse(Regex.Match(shown, pattern).Groups[1].Value);
    }

    static Unit Hero()
    {
        return Object.FindObjectOfType<PlayerAnimation>().GetComponent<Unit>();
    }

    [Fact]
    public void MenuStartButtonLoadsTheIntroAfterTheTransition()
    {
        // After 0.8 seconds the transition has played but the intro has not loaded yet; the next
        // 0.1 seconds brings the unload of the menu and the load of the intro.
        string shown = Play("menu", "click Start", "wait 0.8");
        AssertInOrder(shown, "Transition animator trigger Start", "scene Changed");
        Assert.DoesNotContain("scene intro loaded", shown);

        AssertInOrder(Then("wait 0.1"), "scene Changed", "scene menu unloaded", "scene intro loaded");
    }

    [Fact]
    public void IntroShowsEachTextAloneThenLoadsTheOverworld()
    {
        // At 1.9 seconds the first text has been up for less than the display duration of 2
        // seconds, so it is not hidden yet.
        string shown = Play("intro", "wait 1.9");
        AssertInOrder(shown, "IntroText1 shown", "IntroText1: Long ago, the land fell into darkness.");
        Assert.DoesNotContain("IntroText1 hidden", shown);

        shown = Then("wait 6");
        // Cutting at the intro load drops the earlier output, so the regex sees only this run's
        // show, hide and load lines, and the sequence must match exactly.
        shown = shown.Substring(shown.IndexOf("scene intro loaded"));
        Assert.Equal(new[] { "scene intro loaded", "IntroText1 shown", "IntroText1 hidden", "IntroText2 shown", "IntroText2 hidden", "IntroText3 shown", "IntroText3 hidden", "scene overworld loaded" },
            Regex.Matches(shown, @"IntroText\d (shown|hidden)|scene \w+ loaded").Select(m => m.Value));

        // Escape skips the remaining texts and goes straight to the overworld.
        shown = Play("intro", "wait 0.1", "key Escape");
        AssertInOrder(shown, "IntroText1 shown", "scene intro unloaded", "scene overworld loaded");
        Assert.DoesNotContain("IntroText2 shown", shown);
    }

    [Fact]
    public void SignShowsItsCanvasOnlyTheFirstTime()
    {
        string shown = Play("overworld", "walk Sign", "wait 2.8");
        AssertInOrder(shown, "SignCanvas shown", "SignText: To the east: the monster's cave.");
        Assert.DoesNotContain("SignCanvas hidden", shown);

        shown = Then("wait 0.2", "walk Sign", "wait 4");
        AssertInOrder(shown, "SignCanvas shown", "SignCanvas hidden");
        // The transcript still holds the first walk, so a single match proves that the second walk
        // showed nothing.
        Assert.Single(Regex.Matches(shown, "SignCanvas shown"));
    }

    [Fact]
    public void TeleporterMovesThePlayerAndChangesFogAndMusic()
    {
        string shown = Play("overworld", "walk Teleporter", "wait 1.5");
        AssertInOrder(shown, "Teleporter plays sound TeleportSound", "Teleporter plays music CaveMusic",
            "Player moved to (4.00, 0.00, 2.50)", "Player moved to (40.00, 0.00, 25.00)", "fog colour (0.40, 0.40, 0.50, 1.00)");
        Assert.Equal(0.08f, RenderSettings.fogDensity);
        Assert.Equal(new Vector3(40f, 0f, 25f), GameObject.FindWithTag("Player").transform.position);

        // The fog moves on from its current colour each frame, not from the start colour
        Play("overworld", "walk Teleporter", "wait 0.5");
        Assert.True(RenderSettings.fogColor.r < 0.7f, "fog colour " + RenderSettings.fogColor.r);
    }

    [Fact]
    public void DoorLoadsItsScene()
    {
        AssertInOrder(Play("overworld", "walk Door"), "scene overworld unloaded", "scene menu loaded");
    }

    [Fact]
    public void EncounterLoadsTheBattleBesideTheOverworld()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5");
        AssertInOrder(shown, "scene battle loaded", "Player hidden");
        // The battle is additive, so the overworld stays loaded. The player is hidden, which is
        // why FindWithTag returns null, while the cave object stays findable.
        Assert.True(SceneManager.GetSceneByName("overworld").isLoaded);
        Assert.Null(GameObject.FindWithTag("Player"));
        Assert.NotNull(GameObject.FindWithTag("SceneManager"));
    }

    [Fact]
    public void BattleStartShowsBothUnitsAndASkillButtonForEachScroll()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5");
        AssertInOrder(shown, "PlayerHUD shown", "PlayerName: Hero", "PlayerHP: HP: 100", "PlayerMP: MP: 100",
            "EnemyName: Goblin", "EnemyHP: HP: 480", "EnemyMP: MP: 0", "Battle Start", "Dialogue: Player's turn. Choose an action:");
        // The hero holds all four items, so no skill button is hidden or made non-interactable.
        Assert.DoesNotMatch("(Diarama|MorningStar|PowerCharge|PerfectGuard) (hidden|not interactable)", shown);
        Assert.Equal("PlayerStation", Hero().transform.parent.gameObject.name);
        Assert.Equal("EnemyStation", Object.FindObjectOfType<MobAttackAnimation>().transform.parent.gameObject.name);

        Play("overworld", "walk Cave");
        // The book is removed before the wait that finishes the battle start, so the item check
        // already sees it missing and only MorningStar goes.
        Hero().RemoveItem("BOOK OF BLACK ARTS");
        shown = Then("wait 0.4");
        AssertInOrder(shown, "MorningStar not interactable", "MorningStar hidden", "Dialogue: Player's turn. Choose an action:");
        Assert.DoesNotMatch("(Diarama|PowerCharge|PerfectGuard) hidden", shown);
    }

    [Fact]
    public void AttackHitsThenTheEnemyAttacksGetsReadyAndUsesItsSpecial()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5", "click Attack", "wait 4");
        // The hero's damage and the goblin's hit are random, so they are read from the transcript.
        // The enemy HP then has to be 480 minus the damage read.
        int damage = Number(shown, @"Damage: (\d+)");
        int hit = Number(shown, @"Player received (\d+) damage!");
        AssertInOrder(shown, "Dialogue: Player's attack is successful!", "EnemyHP: HP: " + (480 - damage), "Goblin(Clone) animator Attack on",
            "PlayerHP: HP: " + (100 - hit), "Dialogue: Player received " + hit + " damage!", "Dialogue: Player's turn. Choose an action:");

        shown = Then("click Attack", "wait 4", "click Attack", "wait 3.5", "click Attack", "wait 7.5");
        // The first two enemy turns are plain hits, the third is the goblin getting ready, and the
        // fourth is the special, which deals 45, the goblin's special damage.
        AssertInOrder(shown, "Dialogue: Player received " + hit + " damage!", "Dialogue: Player received", "Dialogue: Goblin is getting ready!",
            "Dialogue: Player's attack is successful!", "Dialogue: Goblin is attacking!", "Dialogue: Player received 45 damage!");

        seed = CritSeed;
        // With CritSeed the first attack is critical and stuns the goblin, so the player acts
        // again, and the goblin's attack then misses.
        shown = Play("overworld", "walk Cave", "wait 0.5", "click Attack", "wait 2.5", "click Attack", "wait 4");
        AssertInOrder(shown, "Dialogue: Player's critical attack!", "Hero(Clone) animator critattack on", "Dialogue: The monster is stunned! Go again!",
            "Dialogue: Player's turn. Choose an action:", "Dialogue: Player's attack is successful!", "Dialogue: The enemy missed its attack!");
    }

    [Fact]
    public void GuardBlocksTheAttackButNotAllOfTheSpecialAndPerfectGuardTakesNothing()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5", "click Guard", "wait 3.5", "click Guard", "wait 3.5", "click Guard", "wait 3.5");
        // Three guarded normal attacks leave the hero untouched, so no line about received damage
        // appears.
        Assert.Equal(3, Regex.Matches(shown, "Dialogue: Player guarded the attack!").Count);
        Assert.DoesNotContain("Player received", shown);

        shown = Then("click Guard", "wait 7.5");
        // The guarded special still deals 22 damage, leaving 100 - 22 = 78 HP, which the later
        // assertions carry forward.
        AssertInOrder(shown, "Dialogue: Goblin is attacking!", "Dialogue: Player guarded the attack!", "Dialogue: But received 22 damage!", "PlayerHP: HP: 78");

        shown = Then("click Skills", "click PerfectGuard", "wait 5.5");
        // Perfect Guard costs 10 MP (100 to 90) and takes no HP.
        AssertInOrder(shown, "PlayerHP: HP: 78", "PlayerMP: MP: 90", "Dialogue: You Guard Perfectly", "Dialogue: Player received 0 damage!");
        Assert.Equal(78, Hero().currentHP);

        Play("overworld", "walk Cave", "wait 0.5", "click Guard", "wait 3.5", "click Guard", "wait 3.5", "click Guard", "wait 3.5");
        // At 20 HP the guarded special's 22 damage is enough to defeat the hero.
        Hero().currentHP = 20;
        AssertInOrder(Then("click Guard", "wait 7.5"), "Dialogue: But received 22 damage!", "Dialogue: You were defeated.");
    }

    [Fact]
    public void PassGivesTheEnemyItsTurnOrItsSpecialOnTheThirdRound()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5", "click Pass", "wait 3.5", "click Pass", "wait 7.5");
        AssertInOrder(shown, "Dialogue: You pass the round.", "Goblin(Clone) animator Attack on", "Dialogue: Player received",
            "Dialogue: You pass the round.", "Dialogue: Goblin is attacking!", "Dialogue: Player received 45 damage!");
    }

    [Fact]
    public void SkillsPanelAndSkills()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5", "click Skills");
        AssertInOrder(shown, "Actions hidden", "SkillsPanel shown");
        // Backspace closes the skills panel and brings back the main actions.
        AssertInOrder(Then("key Backspace"), "SkillsPanel shown", "Actions shown", "SkillsPanel hidden");

        Then("click Pass", "wait 3.5", "click Pass", "wait 7.5", "click Skills");
        // By now the hero has taken at least the 45-point special, so hp is at most 55 and hp + 35
        // stays under the 100 maximum without being capped. Diarama costs 20 MP (100 to 80).
        int hp = Hero().currentHP;
        AssertInOrder(Then("click Diarama", "wait 4.5"), "PlayerHP: HP: " + (hp + 35), "PlayerMP: MP: 80", "Dialogue: You feel renewed strength!");

        // Morning Star costs 40 MP (80 to 40) and deals 400 damage, taking the goblin from 480 to
        // 80 HP, and its stun gives the player another turn.
        AssertInOrder(Then("click MorningStar", "wait 1.5"), "PlayerMP: MP: 40", "Damage: 400", "Dialogue: Morning Star!",
            "Dialogue: The monster is stunned! Go again!", "Dialogue: Player's turn. Choose an action:", "EnemyHP: HP: 80");

        int damage = Hero().damage, critdamage = Hero().critdamage;
        // Power Charge costs 35 MP (40 to 5) and raises damage by 50 and critical damage by 70.
        AssertInOrder(Then("click PowerCharge"), "PlayerMP: MP: 5", "Dialogue: You Charge up strength!");
        Assert.Equal(damage + 50, Hero().damage);
        Assert.Equal(critdamage + 70, Hero().critdamage);
    }

    [Fact]
    public void ButtonOutOfThePlayersTurnDoesNothing()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5", "click Attack", "wait 1.5", "click Guard", "wait 1");
        // Guard is clicked while the enemy acts, so no guard happens.
        Assert.DoesNotContain("Player is guarding!", shown);

        // A second click while the first action waits starts nothing
        shown = Play("overworld", "walk Cave", "wait 0.5", "click Attack", "click Attack", "wait 4");
        // Only one hit landed, so the goblin's HP is 480 minus a single damage value.
        Assert.Equal(480 - Number(shown, @"Damage: (\d+)"), Object.FindObjectOfType<MobAttackAnimation>().GetComponent<Unit>().currentHP);
        shown = Play("overworld", "walk Cave", "wait 0.5", "click Skills", "click Diarama", "click Diarama", "wait 3");
        // A second Diarama would have brought MP down to 60.
        Assert.DoesNotContain("MP: 60", shown);
        shown = Play("overworld", "walk Cave", "wait 0.5", "click Pass", "click Pass", "wait 8");
        Assert.Single(Regex.Matches(shown, "player pass turn"));
    }

    [Fact]
    public void WinUnloadsTheBattleAndTheMonsterIsGone()
    {
        // Two Morning Stars deal 400 + 400, which is enough for the 480 HP goblin, and cost 80 of
        // the hero's 100 MP.
        string[] win = { "walk Cave", "wait 0.5", "click Skills", "click MorningStar", "wait 1.5", "click MorningStar", "wait 2" };
        string shown = Play("overworld", win);
        AssertInOrder(shown, "Dialogue: You won the battle!", "Player shown", "Monster hidden", "Goblin(Clone) animator Death on", "scene battle unloaded");
        Assert.DoesNotContain("Monster shown", shown);
        Assert.NotNull(GameObject.FindWithTag("Player"));

        // A second battle in the cave shows the monster and ends the same way
        AssertInOrder(Then(win).Substring(shown.Length), "Player hidden", "Monster shown", "Dialogue: You won the battle!", "Player shown", "Monster hidden", "scene battle unloaded");
        Assert.NotNull(GameObject.FindWithTag("Player"));
    }

    [Fact]
    public void DefeatLoadsTheDefeatSceneThenTheMenu()
    {
        // Five passed rounds wear down the hero's 100 HP. The last wait of 4 seconds lets the
        // defeat text finish and the menu load.
        string shown = Play("overworld", "walk Cave", "wait 0.5", "click Pass", "wait 7.5", "click Pass", "wait 7.5",
            "click Pass", "wait 7.5", "click Pass", "wait 7.5", "click Pass", "wait 7.5", "wait 4");
        AssertInOrder(shown, "Dialogue: You were defeated.", "Hero(Clone) animator death on", "scene defeat loaded",
            "DefeatText1: Your journey ends here.", "scene defeat unloaded", "scene menu loaded");
    }

    [Fact]
    public void AnimationsFollowTheBattleState()
    {
        string shown = Play("overworld", "walk Cave", "wait 0.5", "click Attack", "wait 4", "click Guard", "wait 3.5", "click Guard", "wait 3.5", "click Guard", "wait 7.5");
        // Each animation flag is turned on for its action and back off before the next one.
        AssertInOrder(shown, "Hero(Clone) animator attack on", "Hero(Clone) animator attack off", "Goblin(Clone) animator Attack on",
            "Goblin(Clone) animator Attack off", "Hero(Clone) animator guard on", "Hero(Clone) animator guard off",
            "Goblin(Clone) animator Attackspec on", "Goblin(Clone) animator Attackspec off");
    }
}
