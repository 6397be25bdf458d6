/*
 * Runs a turn-based fight as a chain of coroutines. SetupBattle spawns both units and enables
 * skill buttons according to the player's items, then PlayerTurn waits for a button. Each handler
 * runs only in PLAYERTURN, and its coroutine sets a busy state before its first yield, so further
 * clicks are ignored. Every action ends by starting the next turn's coroutine or by calling
 * EndBattle. The animation scripts poll the public state field every frame, and the round counter
 * picks the enemy's move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Besides driving the turn flow, several values act as animation cues that PlayerAnimation and
/// MobAttackAnimation read each frame.
/// </summary>
public enum BattleState { START, PLAYERTURN, ENEMYTURN, WON, LOST, ITEMUSE, PLAYERGUARD, ITEMUSED, SKILLUSE, PLAYERATTACK, PLAYERATTACKCRIT, ENEMYFORGIVE, ENEMYSPEC, PLAYERPERFECTGUARD, PLAYERACTION}

public class BattleSystem : MonoBehaviour
{
    [SerializeField] GameObject playerPrefab;
    [SerializeField] GameObject enemyPrefab;

    [SerializeField] Transform playerBattleStation;
    [SerializeField] Transform enemyBattleStation;

    Unit playerUnit;
    Unit enemyUnit;

    /// <summary>
    /// Loaded as soon as the battle is lost.
    /// </summary>
    [SerializeField] public string sceneToLoadLost;
    [SerializeField] public string sceneToLoadWon;

    [SerializeField] Text dialogueText;
    [SerializeField] Text damageText;


    [SerializeField] BattleHUD playerHUD;
    [SerializeField] BattleHUD enemyHUD;

    public BattleState state;
    /// <summary>
    /// Counts enemy turns since the last special attack. A value of 3 makes the next enemy move a
    /// special, and EnemyTurnSpec resets it to 0.
    /// </summary>
    int round;
    /// <summary>
    /// Set by PerformPlayerGuard. A normal enemy attack is then fully blocked, while a special
    /// still deals specdamage / defence. EnemyTurn and EnemyTurnSpec clear it.
    /// </summary>
    bool guardActive = false;

    /// <summary>
    /// Set by PerfectBlock. It is checked before guardActive, so the enemy deals 0 damage on either
    /// kind of attack.
    /// </summary>
    bool perfectguardActive = false;

    [SerializeField] GameObject buttonsContainer;
    [SerializeField] Image notPlayerTurnImage;
    [SerializeField] private RectTransform movingObjectRectTransform;
    /// <summary>
    /// MoveObject snaps the indicator here during ENEMYTURN and to originalPosition during
    /// PLAYERTURN.
    /// </summary>
    [SerializeField] private Vector2 targetPosition;
    [SerializeField] private Vector2 originalPosition;

    /// <summary>
    /// Skills() hides this panel and shows objectToActivate, and Backspace in Update reverses the
    /// swap.
    /// </summary>
    [SerializeField] private GameObject objectToDeactivate;
    [SerializeField] private GameObject objectToActivate;

    [SerializeField] Button diaramaButton;
    [SerializeField] Button morningStarButton;
    [SerializeField] Button powerChargeButton;
    [SerializeField] Button perfectGuardButton;


    void Start()
    {
        state = BattleState.START;
        round = 0;
        StartCoroutine(SetupBattle());
        Debug.Log("Battle Start");
    }

    void Update()
    {
        // Backspace undoes Skills(): the main panel is shown again and the skill panel is hidden.
        if (Input.GetKeyDown(KeyCode.Backspace))
        {
            if (objectToDeactivate != null)
            {
                objectToDeactivate.SetActive(true);
            }
            if (objectToActivate != null)
            {
                objectToActivate.SetActive(false);
            }
        }
    }

    IEnumerator SetupBattle()
    {
        // Parenting to the station transform places each unit at its station.
        GameObject playerGO = Instantiate(playerPrefab, playerBattleStation);
        playerUnit = playerGO.GetComponent<Unit>();

        playerHUD.SetHUD(playerUnit);
        playerHUD.gameObject.SetActive(true);

        GameObject enemyGO = Instantiate(enemyPrefab, enemyBattleStation);
        enemyUnit = enemyGO.GetComponent<Unit>();

        dialogueText.text = "A wild " + enemyUnit.unitName + " approaches...";

        enemyHUD.SetHUD(enemyUnit);

        dialogueText.text = "";

        // Defers the rest of the setup to a later frame before the player's items are read.
        yield return new WaitForSeconds(0f);

        // Each item unlocks one skill button. Without the item, the button is both made
        // non-interactable and hidden.
        bool hasDiarama = playerUnit.HasItem("SCROLL OF HEALING");
        bool hasMorningStar = playerUnit.HasItem("BOOK OF BLACK ARTS");
        bool hasPowerCharge = playerUnit.HasItem("SCROLL OF WILDMAN");
        bool hasPerfectGuard = playerUnit.HasItem("SCROLL OF GENERAL");

        diaramaButton.interactable = hasDiarama;
        morningStarButton.interactable = hasMorningStar;
        powerChargeButton.interactable = hasPowerCharge;
        perfectGuardButton.interactable = hasPerfectGuard;

        if (!hasDiarama)
        {
            diaramaButton.gameObject.SetActive(false);
        }
        if (!hasMorningStar)
        {
            morningStarButton.gameObject.SetActive(false);
        }
        if (!hasPowerCharge)
        {
            powerChargeButton.gameObject.SetActive(false);
        }
        if (!hasPerfectGuard)
        {
            perfectGuardButton.gameObject.SetActive(false);
        }

        state = BattleState.PLAYERTURN;
        StartCoroutine(PlayerTurn());
    }

    IEnumerator PlayerTurn()
    {
        Debug.Log("Player Turn");

        // CalculateDamage multiplies the stored damage rather than a fixed base, so rolls
        // compound: 100 at 1.2 gives 120, and a later 0.8 turns that into 96.
        playerUnit.CalculateDamage();
        damageText.text ="";

        dialogueText.text = "Player's turn. Choose an action:";
        buttonsContainer.SetActive(true);
        notPlayerTurnImage.gameObject.SetActive(false);
        // Keeps the indicator matched to state every frame.
        StartCoroutine(MoveObject());

        // The turn stops here; the next step comes from a button handler.
        yield return null; 
    }

    IEnumerator EnemyTurn()
    {
        state = BattleState.ENEMYTURN;
        damageText.text = "";

        buttonsContainer.SetActive(false);
        notPlayerTurnImage.gameObject.SetActive(true);

        // Random.Range(0, 10) returns an integer from 0 to 9, so 0 is a 1-in-10 miss. The miss is
        // checked before either guard, and it still advances round and clears both guard flags.
        if (Random.Range(0, 10) == 0)
        {
            dialogueText.text = "The enemy missed its attack!";
        }
        else if(perfectguardActive == true)
            {
            yield return new WaitForSeconds(2f);
            bool perfectisDead = playerUnit.TakeDamage(0);
            playerHUD.SetHP(playerUnit.currentHP);
            if (perfectisDead == true)
            {
                state = BattleState.LOST;
                EndBattle();
                yield break;
            }
            dialogueText.text = "Player received 0 damage!";
        }
        else if (guardActive == false)
        {
            yield return new WaitForSeconds(2f);
            // With no guard, the enemy deals its full damage value.
            bool isDead = playerUnit.TakeDamage(enemyUnit.damage);
            playerHUD.SetHP(playerUnit.currentHP);
            if (isDead == true)
            {
                state = BattleState.LOST;
                EndBattle();
                yield break;
            }
            dialogueText.text = "Player received " + enemyUnit.damage + " damage!";
        }
        else
        {
            // A normal guard blocks the attack completely, so HP is not changed.
            dialogueText.text = "Player guarded the attack!";
        }

        // Clearing both flags here makes a guard last for exactly one enemy turn.
        round++;
        guardActive = false;
        perfectguardActive = false;
        state = BattleState.PLAYERTURN;
        StartCoroutine(PlayerTurn());
    }

    /// <summary>
    /// In any state other than ENEMYTURN or PLAYERTURN, the object is left where it is.
    /// </summary>
    IEnumerator MoveObject()
    {
        // Loop indefinitely to check the battle state and move the object
        while (true)
        {
            // Check the battle state to determine the target position
            if (state == BattleState.ENEMYTURN)
            {
                // Move to target position
                movingObjectRectTransform.anchoredPosition = targetPosition;
            }
            else if (state == BattleState.PLAYERTURN)
            {
                // Move to original position
                movingObjectRectTransform.anchoredPosition = originalPosition;
            }

            // Yield to the next frame
            yield return null;
        }
    }

    /// <summary>
    /// The enemy skips its attack. PerformPlayerAttack starts this only when round is 2, so the
    /// increment brings round to 3 and the next guard, perfect block or normal hit triggers
    /// EnemyTurnSpec. The guard flags are not touched here.
    /// </summary>
    IEnumerator EnemyTurnPass()
    {
        Debug.Log("enemy passes Turn");

        damageText.text = "";
        dialogueText.text = enemyUnit.unitName + " is getting ready!";
        
        round++;
        yield return new WaitForSeconds(1f);

        state = BattleState.PLAYERTURN;
        StartCoroutine(PlayerTurn());
    }

    IEnumerator EnemyTurnSpec()
    {
        Debug.Log("enemy special Turn");

        damageText.text = "";
        dialogueText.text = enemyUnit.unitName + " is attacking!";
        yield return new WaitForSeconds(2f);

        if (perfectguardActive == true)
        {
            yield return new WaitForSeconds(2f);
            bool perfectisDead = playerUnit.TakeSpecialDamage(0);
            playerHUD.SetHP(playerUnit.currentHP);
            if (perfectisDead == true)
            {
                state = BattleState.LOST;
                EndBattle();
                yield break;
            }
            dialogueText.text = "Player received 0 damage!";
        }
        else if (guardActive == false)
        {
            yield return new WaitForSeconds(2f);
            bool isDead = playerUnit.TakeSpecialDamage(enemyUnit.specdamage);
            playerHUD.SetHP(playerUnit.currentHP);
            if (isDead == true)
            {
                state = BattleState.LOST;
                EndBattle();
                yield break;
            }
            dialogueText.text = "Player received " + enemyUnit.specdamage + " damage!";
        }
        else
        {
            dialogueText.text = "Player guarded the attack!";
            yield return new WaitForSeconds(2f);
            // Defence must be non-zero. The integer division truncates, so 90 / 4 gives 22.
            dialogueText.text = "But received " + enemyUnit.specdamage / playerUnit.defence + " damage!";
            bool isDead = playerUnit.TakeSpecialDamage(enemyUnit.specdamage / playerUnit.defence);
            playerHUD.SetHP(playerUnit.currentHP);
            if (isDead == true)
            {
                state = BattleState.LOST;
                EndBattle();
                yield break;
            }
        }

        yield return new WaitForSeconds(2f);
        guardActive = false;
        perfectguardActive = false;
        // Resetting to 0 restarts the cycle that leads to the next special.
        round = 0;
        state = BattleState.PLAYERTURN;
        StartCoroutine(PlayerTurn());
    }

    IEnumerator PerformPlayerGuard()
    {
        Debug.Log("Player guard Turn");

        state = BattleState.PLAYERGUARD;
        dialogueText.text = "Player is guarding!";
        guardActive = true;
        yield return new WaitForSeconds(1f);
        
        // At round 3 a guard draws the special attack; otherwise the enemy makes a normal attack.
        if(round == 3)
        {
            state = BattleState.ENEMYSPEC;
            StartCoroutine(EnemyTurnSpec());
        }
        else
        {
            state = BattleState.ENEMYTURN;
            StartCoroutine(EnemyTurn());
        }
        

    }

    /// <summary>
    /// Heal caps the 35 HP at maxHP, and the skill costs 20 MP.
    /// </summary>
    IEnumerator Diarama()
    {
        Debug.Log("player diarama Turn");
        state = BattleState.SKILLUSE;


        playerUnit.Heal(35);
        playerHUD.SetHP(playerUnit.currentHP);
        playerUnit.ManaUse(20);
        playerHUD.SetMP(playerUnit.currentMP);
        dialogueText.text = "You feel renewed strength!";

        yield return new WaitForSeconds(2f);

        state = BattleState.ENEMYTURN;
        StartCoroutine(EnemyTurn());
    }

    IEnumerator PlayerPass()
    {
        Debug.Log("player pass turn");
        state = BattleState.PLAYERACTION;

        dialogueText.text = "You pass the round.";
        yield return new WaitForSeconds(1f);

        // The increment happens before the choice, and EnemyTurn adds one more. From round 1, a
        // pass makes it 2 and EnemyTurn makes it 3; from round 2, a pass makes it 3, which selects
        // the special. Any value of 3 or more selects the special.
        round++;
        if (round < 3)
        {
            state = BattleState.ENEMYTURN;
            StartCoroutine(EnemyTurn());
        }
        else
        {
            state = BattleState.ENEMYSPEC;
            StartCoroutine(EnemyTurnSpec());
        }
    }

    /// <summary>
    /// Deals a fixed 400 damage for 40 MP and gives the player another turn with no enemy turn
    /// between.
    /// </summary>
    IEnumerator MorningStar()
    {
        Debug.Log("Player morning star Turn");

        playerUnit.ManaUse(40);
        playerHUD.SetMP(playerUnit.currentMP);
        state = BattleState.PLAYERATTACK;
        bool isDead = enemyUnit.TakeDamage(400);
        damageText.text = "400";
        dialogueText.text = "Morning Star!";

        yield return new WaitForSeconds(1f);

        if (isDead == true)
        {
            state = BattleState.WON;
            EndBattle();
            yield break;
        }
        dialogueText.text = "The monster is stunned! Go again!";
        state = BattleState.PLAYERTURN;
        StartCoroutine(PlayerTurn());
        // PlayerTurn runs up to its first yield inside StartCoroutine, so the enemy HUD updates in
        // the same frame the new turn begins.
        enemyHUD.SetHP(enemyUnit.currentHP);
    }

    /// <summary>
    /// Adds to the stored damage values directly. The next PlayerTurn's CalculateDamage then scales
    /// the boosted value: 100 + 50 = 150, and a roll of 0.9 gives 135.
    /// </summary>
    IEnumerator PowerCharge()
    {
        state = BattleState.SKILLUSE;
        playerUnit.ManaUse(35);
        playerHUD.SetMP(playerUnit.currentMP);
        playerUnit.damage = playerUnit.damage + 50;
        playerUnit.critdamage = playerUnit.critdamage + 70;
        dialogueText.text = "You Charge up strength!";

        yield return new WaitForSeconds(2f);

        state = BattleState.ENEMYTURN;
        StartCoroutine(EnemyTurn());
    }

    /// <summary>
    /// Costs 10 MP and sets the perfect guard after a total delay of 3 seconds. At round 3 it draws
    /// the special attack, just as a normal guard does.
    /// </summary>
    IEnumerator PerfectBlock()
    {
        state = BattleState.SKILLUSE;
        playerUnit.ManaUse(10);
        playerHUD.SetMP(playerUnit.currentMP);
        yield return new WaitForSeconds(2f);

        dialogueText.text = "You Guard Perfectly";
        state = BattleState.PLAYERPERFECTGUARD;
        perfectguardActive = true;
        yield return new WaitForSeconds(1f);

        if (round == 3)
        {
            state = BattleState.ENEMYSPEC;
            StartCoroutine(EnemyTurnSpec());
        }
        else
        {
            state = BattleState.ENEMYTURN;
            StartCoroutine(EnemyTurn());
        }
    }

    public void OnAttackButton()
    {
        // Like every handler below, it ignores clicks outside PLAYERTURN.
        if (state == BattleState.PLAYERTURN)
            StartCoroutine(PerformPlayerAttack());
    }
    IEnumerator PerformPlayerAttack()
    {
        // Generate a random number between 0 and 12
        int chance = Random.Range(0, 13);
        state = BattleState.PLAYERACTION;

        yield return new WaitForSeconds(1f);

        // Only 0 and 1 make a critical, which is 2 of the 13 outcomes, or about 15%.
        if (chance > 1)
        {
            state = BattleState.PLAYERATTACK;
            bool isDead = enemyUnit.TakeDamage(playerUnit.damage);
            damageText.text = playerUnit.damage.ToString();
            dialogueText.text = "Player's attack is successful!";
            yield return new WaitForSeconds(1f);
            if (isDead == true)
            {
                state = BattleState.WON;
                EndBattle();
                yield break;
            }
            // For a normal hit, round 3 brings the special, round 2 makes the enemy pass, and any
            // other value gives a normal enemy attack.
            if (round == 3)
            {
                state = BattleState.ENEMYSPEC;
                StartCoroutine(EnemyTurnSpec());
            }
            else if (round == 2)
            {
                StartCoroutine(EnemyTurnPass());
            }
            else
            {
                state = BattleState.ENEMYTURN;
                StartCoroutine(EnemyTurn());
            }
        }
        else
        {
            state = BattleState.PLAYERATTACKCRIT;
            bool isDead = enemyUnit.TakeDamage(playerUnit.critdamage);
            damageText.text = playerUnit.critdamage.ToString();
            dialogueText.text = "Player's critical attack!";
            yield return new WaitForSeconds(1f);
            if (isDead == true)
            {
                state = BattleState.WON;
                EndBattle();
                yield break;
            }
            // A critical grants another player turn without advancing round.
            dialogueText.text = "The monster is stunned! Go again!";
            state = BattleState.PLAYERTURN;
            StartCoroutine(PlayerTurn());
        }

        // Reached after either branch unless the enemy died.
        enemyHUD.SetHP(enemyUnit.currentHP);
    }

    public void OnGuardButton()
    {
        if (state == BattleState.PLAYERTURN)
            StartCoroutine(PerformPlayerGuard());
    }

    public void OnDiaramaButton()
    {
        if (state == BattleState.PLAYERTURN)
            StartCoroutine(Diarama());
    }

    public void OnMorningStarButton()
    {
        if (state == BattleState.PLAYERTURN)
            StartCoroutine(MorningStar());
    }

    public void OnPowerChargeButton()
    {
        if (state == BattleState.PLAYERTURN)
            StartCoroutine(PowerCharge());
    }

    public void OnPerfectBlockButton()
    {
        if (state == BattleState.PLAYERTURN)
            StartCoroutine(PerfectBlock());
    }

    public void OnPassButton()
    {
        if (state == BattleState.PLAYERTURN)
            StartCoroutine(PlayerPass());
    }

    /// <summary>
    /// Switches from the main panel to the skill panel. Backspace in Update switches back.
    /// </summary>
    public void Skills()
    {
        // Deactivate the specified parent object when button is clicked
        if (objectToDeactivate != null)
        {
            objectToDeactivate.SetActive(false);
        }

        // Activate the specified parent object when button is clicked
        if (objectToActivate != null)
        {
            objectToActivate.SetActive(true);
        }
    }

    /// <summary>
    /// A win asks the overworld SceneManagerScript to unload the battle scene. A loss loads
    /// sceneToLoadLost. DelayedSceneLoad is started in both cases.
    /// </summary>
    void EndBattle()
    {
        Debug.Log("battle END");

        damageText.text = "";
        if (state == BattleState.WON)
        {
            dialogueText.text = "You won the battle!";
            // Unload the battle scene and set the player object active again
            UnloadSceneAndSetPlayerActive();
        }
        else if (state == BattleState.LOST)
        {
            dialogueText.text = "You were defeated.";
            LoadSceneDelayed(sceneToLoadLost);
        }

        // Start a coroutine to delay scene loading
        StartCoroutine(DelayedSceneLoad());
    }

    /// <summary>
    /// After 3 seconds, the menu scene is loaded, but only if the battle was lost.
    /// </summary>
    IEnumerator DelayedSceneLoad()
    {
        // Wait for 3 seconds
        yield return new WaitForSeconds(3f);

        // Load the new scene if state is LOST
        if (state == BattleState.LOST)
        {
            LoadSceneDelayed("menu");
        }
    }

    void LoadSceneDelayed(string sceneName)
    {
        StartCoroutine(LoadSceneAfterDelay(sceneName));
    }

    /// <summary>
    /// Waiting one frame lets the dialogue text render before the scene changes.
    /// </summary>
    IEnumerator LoadSceneAfterDelay(string sceneName)
    {
        // Wait for the next frame to ensure the text is displayed
        yield return null; // This ensures the text is rendered before the scene change

        // Load the new scene normally
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Finds the overworld object by tag. If the tag or the component is missing, nothing happens.
    /// </summary>
    void UnloadSceneAndSetPlayerActive()
    {
        GameObject sceneManagerObject = GameObject.FindWithTag("SceneManager");
        if (sceneManagerObject != null)
        {
            SceneManagerScript sceneManagerScript = sceneManagerObject.GetComponent<SceneManagerScript>();
            if (sceneManagerScript != null)
            {
                sceneManagerScript.UnloadSceneAndSetPlayerActive();
            }
        }
    }
}
