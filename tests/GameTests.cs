using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Each job played through the example's scenes and the stand-in's frame loop, as typed commands
public class GameTests
{
    const int Seed = 1;
    StringWriter screen;

    string Play(string scene, params string[] commands)
    {
        Engine.Output = screen = new StringWriter();
        Random.InitState(Seed);
        Game.Start(scene);
        return Then(commands);
    }

    string Then(params string[] commands)
    {
        foreach (string command in commands)
            Game.Command(command);
        return screen.ToString();
    }

    // Each line shows, after the one before it
    static void AssertInOrder(string shown, params string[] lines)
    {
        int at = 0;
        foreach (string line in lines)
        {
            int found = shown.IndexOf("] " + line + "\n", at);
            Assert.True(found >= 0, "missing after position " + at + ": " + line + "\n" + shown);
            at = found + 1;
        }
    }

    static int Number(string shown, string pattern, int which = 0)
    {
        return int.Parse(Regex.Matches(shown, pattern)[which].Groups[1].Value);
    }

    static Unit Hero()
    {
        return Object.FindObjectOfType<PlayerAnimation>().GetComponent<Unit>();
    }

    [Fact]
    public void MenuStartButtonLoadsTheIntroAfterTheTransition()
    {
        string shown = Play("menu", "click Start", "wait 0.8");
        AssertInOrder(shown, "Transition animator trigger Start", "scene Changed");
        Assert.DoesNotContain("scene intro loaded", shown);

        AssertInOrder(Then("wait 0.1"), "scene Changed", "scene menu unloaded", "scene intro loaded");
    }

    [Fact]
    public void IntroShowsEachTextAloneThenLoadsTheOverworld()
    {
        string shown = Play("intro", "wait 1.9");
        AssertInOrder(shown, "IntroText1 shown", "IntroText1: Long ago, the land fell into darkness.");
        Assert.DoesNotContain("IntroText1 hidden", shown);

        shown = Then("wait 6");
        shown = shown.Substring(shown.IndexOf("scene intro loaded"));
        Assert.Equal(new[] { "scene intro loaded", "IntroText1 shown", "IntroText1 hidden", "IntroText2 shown", "IntroText2 hidden", "IntroText3 shown", "IntroText3 hidden", "scene overworld loaded" },
            Regex.Matches(shown, @"IntroText\d (shown|hidden)|scene \w+ loaded").Select(m => m.Value));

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
    }

    [Fact]
    public void DoorLoadsItsScene()
    {
        AssertInOrder(Play("overworld", "walk Door"), "scene overworld unloaded", "scene menu loaded");
    }
}
