// The start: does the host's part that Unity does for the game. It creates each scene's objects in code,
// as the engine would load them, loads "menu" and plays from typed commands: click, key, walk, wait.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every scene in code and runs the game from typed commands. Main and Start set up the
/// scenes, Command turns each typed line into a call on Engine, and the private builders create
/// each scene's objects and wire their fields. The battle builder uses Set to fill private fields
/// by name.
/// </summary>
public static class Game
{
    /// <summary>
    /// Loads the menu, then passes each line of standard input to Command until input ends.
    /// ReadLine gives null at end of input, which stops the loop.
    /// </summary>
    public static void Main()
    {
        Start("menu");
        string line;
        while ((line = Console.ReadLine()) != null)
            Command(line);
    }

    /// <summary>
    /// Registers the code that builds each scene, then asks for the given scene and runs one
    /// Engine.Frame. LoadScene only queues the request in SceneManager's pending list, and the
    /// scene's objects are created when that list is applied, so nothing exists before a frame has
    /// passed.
    /// </summary>
    public static void Start(string scene)
    {
        // Register overwrites a name that is already there, so calling Start again, as each test
        // does, replaces the builders instead of failing.
        SceneManager.Register("menu", Menu);
        // A story scene takes its object name, the scene it hands over to and its lines, one Text
        // object per line.
        SceneManager.Register("intro", () => Story("Intro", "overworld", "Long ago, the land fell into darkness.", "A lone hero took up a torch.", "The journey begins."));
        SceneManager.Register("overworld", Overworld);
        SceneManager.Register("battle", Battle);
        SceneManager.Register("defeat", () => Story("Defeat", "menu", "Your journey ends here."));
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    public static void Command(string line)
    {
        // Split with a count of 2 keeps everything after the first space as the argument. So "walk
        // Sign" gives the verb walk and the argument Sign, and a verb alone gives an empty
        // argument.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        // A key name must match a KeyCode member, such as Escape. A wait is read in seconds with
        // the invariant culture, so "0.8" parses the same on every locale. An argument that fails
        // to parse falls through to the unknown-command message, and a blank line prints nothing.
        if (words[0] == "click")
            Engine.Click(arg);
        else if (words[0] == "walk")
            Engine.Walk(arg);
        else if (words[0] == "key" && Enum.TryParse(arg, out KeyCode key))
            Engine.Press(key);
        else if (words[0] == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            Engine.Run(seconds);
        else if (line.Trim() != "")
            Engine.Print("unknown command: " + line);
    }

    static void Menu()
    {
        // The menu test expects a click on Start to fire the Transition animator's Start trigger
        // first, and the intro scene to load between 0.8 and 0.9 seconds later.
        MenustartButton menu = new GameObject("Start").AddComponent<MenustartButton>();
        menu.sceneToLoad = "intro";
        menu.transition = new GameObject("Transition").AddComponent<Animator>();
        // onClick is assigned rather than added to, so this handler replaces any earlier one.
        menu.gameObject.AddComponent<Button>().onClick = menu.ChangeSceneButton;
    }

    static void Story(string name, string scene, params string[] lines)
    {
        // Each text is created inactive and without a parent, and is named after the scene with a
        // 1-based index (IntroText1, IntroText2, and so on). The intro test expects the texts to
        // be shown and hidden one at a time, with the next scene loading after the last one.
        TextDisplayController story = new GameObject(name).AddComponent<TextDisplayController>();
        story.Scene = scene;
        story.displayDuration = 2f;
        story.sceneChangeDelay = 3f;
        story.textsToDisplay = new Text[lines.Length];
        for (int i = 0; i < lines.Length; i++)
            story.textsToDisplay[i] = NewText(name + "Text" + (i + 1), lines[i], null, false);
    }

    static void Overworld()
    {
        // Fog is set when the overworld is built. These are the start values that the teleporter
        // moves toward its density of 0.08 and its darker colour.
        RenderSettings.fogDensity = 0.01f;
        RenderSettings.fogColor = new Color(0.8f, 0.8f, 0.9f);
        // Tests look the player up with FindWithTag("Player"), which finds nothing while a battle
        // has the player hidden.
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<Collider>();

        DisplayCanvas sign = new GameObject("Sign").AddComponent<DisplayCanvas>();
        sign.canvasToDisplay = new GameObject("SignCanvas").AddComponent<Canvas>();
        // The sign's canvas starts inactive, so it appears only when the sign shows it. Its text
        // is a child of the canvas.
        sign.canvasToDisplay.gameObject.SetActive(false);
        NewText("SignText", "To the east: the monster's cave.", sign.canvasToDisplay.transform);

        TeleportScript teleporter = new GameObject("Teleporter").AddComponent<TeleportScript>();
        teleporter.destination = new GameObject("Destination").transform;
        // The teleporter test expects the player to end here, after an earlier move to (4, 0,
        // 2.5).
        teleporter.destination.position = new Vector3(40f, 0f, 25f);
        teleporter.targetFogDensity = 0.08f;
        teleporter.targetFogColor = new Color(0.4f, 0.4f, 0.5f);
        teleporter.teleportSound = new AudioClip { name = "TeleportSound" };
        teleporter.newMusic = new AudioClip { name = "CaveMusic" };

        new GameObject("Door").AddComponent<SceneChanger>().sceneName = "menu";

        // The Cave object carries the SceneManager tag and references to the player and the
        // monster. The battle loads beside the overworld, so this object is still there during the
        // battle.
        SceneManagerScript encounter = new GameObject("Cave") { tag = "SceneManager" }.AddComponent<SceneManagerScript>();
        encounter.sceneToLoad = "battle";
        encounter.player = player;
        encounter.monster = new GameObject("Monster");
    }

    static void Battle()
    {
        TorchController torches = new GameObject("Torches").AddComponent<TorchController>();
        // The arguments are damage, special damage, defence, HP and MP. The hero has 100 HP and
        // 100 MP, the goblin 480 HP and no MP, and both units share one TorchController.
        Unit hero = NewUnit("Hero", 25, 20, 2, 100, 100, torches);
        hero.isPlayer = true;
        // The battle test removes the book and then sees MorningStar hidden, so a skill button
        // stays usable only while the unit holds its item.
        hero.items.AddRange(new[] { "SCROLL OF HEALING", "BOOK OF BLACK ARTS", "SCROLL OF WILDMAN", "SCROLL OF GENERAL" });
        // PlayerAnimation and MobAttackAnimation also tell the units apart: the tests find the
        // hero's and the goblin's clones through them.
        hero.gameObject.AddComponent<PlayerAnimation>();
        Unit goblin = NewUnit("Goblin", 18, 45, 1, 480, 0, torches);
        goblin.gameObject.AddComponent<MobAttackAnimation>();

        BattleSystem battle = new GameObject("BattleSystem").AddComponent<BattleSystem>();
        battle.sceneToLoadLost = "defeat";
        GameObject actions = new GameObject("Actions");
        GameObject skills = new GameObject("SkillsPanel");
        skills.SetActive(false);
        RectTransform marker = new GameObject("TurnMarker").AddComponent<RectTransform>();
        GameObject playerHUD = new GameObject("PlayerHUD");
        playerHUD.SetActive(false);
        // Actions serves both as the button container and as the object switched off when
        // SkillsPanel, which starts inactive, is switched on. The four skill buttons are children
        // of SkillsPanel.
        Set(battle, "playerPrefab", Engine.Prefab(hero.gameObject), "enemyPrefab", Engine.Prefab(goblin.gameObject),
            "playerBattleStation", new GameObject("PlayerStation").transform, "enemyBattleStation", new GameObject("EnemyStation").transform,
            "dialogueText", NewText("Dialogue", "", null), "damageText", NewText("Damage", "", null),
            "playerHUD", NewHUD(playerHUD, "Player"), "enemyHUD", NewHUD(new GameObject("EnemyHUD"), "Enemy"),
            "buttonsContainer", actions, "objectToDeactivate", actions, "objectToActivate", skills,
            "notPlayerTurnImage", new GameObject("NotPlayerTurn").AddComponent<Image>(),
            "movingObjectRectTransform", marker, "targetPosition", new Vector2(0f, 120f), "originalPosition", new Vector2(0f, -120f),
            "diaramaButton", NewButton("Diarama", skills, battle.OnDiaramaButton),
            "morningStarButton", NewButton("MorningStar", skills, battle.OnMorningStarButton),
            "powerChargeButton", NewButton("PowerCharge", skills, battle.OnPowerChargeButton),
            "perfectGuardButton", NewButton("PerfectGuard", skills, battle.OnPerfectBlockButton));
        // The main action buttons are made after Set and parented to Actions, the object that
        // BattleSystem hides and shows.
        NewButton("Attack", actions, battle.OnAttackButton);
        NewButton("Guard", actions, battle.OnGuardButton);
        NewButton("Skills", actions, battle.Skills);
        NewButton("Pass", actions, battle.OnPassButton);
    }

    static Unit NewUnit(string name, int damage, int specdamage, int defence, int hp, int mp, TorchController torches)
    {
        GameObject unitObject = new GameObject(name);
        unitObject.AddComponent<Animator>();
        Unit unit = unitObject.AddComponent<Unit>();
        unit.unitName = name;
        unit.damage = damage;
        unit.specdamage = specdamage;
        unit.defence = defence;
        unit.maxHP = unit.currentHP = hp;
        unit.maxMP = unit.currentMP = mp;
        unit.torchController = torches;
        return unit;
    }

    static BattleHUD NewHUD(GameObject hudObject, string name)
    {
        BattleHUD hud = hudObject.AddComponent<BattleHUD>();
        // The texts are named from the prefix, so the player HUD writes lines such as "PlayerHP:
        // HP: 100" that the tests read.
        hud.nameText = NewText(name + "Name", "", hudObject.transform);
        hud.hpText = NewText(name + "HP", "", hudObject.transform);
        hud.mpText = NewText(name + "MP", "", hudObject.transform);
        return hud;
    }

    static Button NewButton(string name, GameObject panel, Action onClick)
    {
        GameObject buttonObject = new GameObject(name);
        buttonObject.transform.parent = panel.transform;
        Button button = buttonObject.AddComponent<Button>();
        button.onClick = onClick;
        return button;
    }

    static Text NewText(string name, string text, Transform parent, bool active = true)
    {
        GameObject textObject = new GameObject(name);
        // A null parent leaves the text at the root, as the dialogue, damage and story texts are.
        // Passing false as active creates the text hidden.
        textObject.transform.parent = parent;
        textObject.SetActive(active);
        Text shown = textObject.AddComponent<Text>();
        shown.text = text;
        return shown;
    }

    // Sets the scripts' fields by name, [SerializeField] private ones too, as a scene file does
    static void Set(object script, params object[] namesAndValues)
    {
        // Arguments come in name, value pairs. A name with no matching instance field makes
        // GetField return null and SetValue throw. An odd count of arguments throws when i + 1 is
        // read, and a value of the wrong type makes SetValue throw ArgumentException.
        for (int i = 0; i < namesAndValues.Length; i += 2)
            script.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, namesAndValues[i + 1]);
    }
}
