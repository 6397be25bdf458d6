/*
 * Swaps between the overworld and an additively loaded battle scene. Touching the trigger loads
 * sceneToLoad, and Update hides the player and shows the monster for as long as that scene is
 * loaded. The battle side calls UnloadSceneAndSetPlayerActive to start the unload.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneManagerScript : MonoBehaviour
{
    public string sceneToLoad;
    public GameObject player;
    public GameObject monster;
    private BattleSystem battleSystem;

    private bool sceneUnloading = false;

    public void UnloadSceneAndSetPlayerActive()
    {
        // The flag ignores repeat calls. It also stops Update from hiding the player again before
        // the async unload completes; Update clears it once the scene is gone.
        if (sceneUnloading)
            return;

        sceneUnloading = true;

        SceneManager.UnloadSceneAsync(sceneToLoad);
        player.SetActive(true);
        monster.SetActive(false);
    }


    void OnTriggerEnter(Collider other)
    {
        // Check if the collided object is the player
        if (other.CompareTag("Player"))
        {
            SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Additive);
        }
    }

    void Update()
    {
        if (!SceneIsLoaded(sceneToLoad))
        {
            sceneUnloading = false;
            player.SetActive(true);
            return;
        } 
        else if (!sceneUnloading)
        {
            player.SetActive(false);
            monster.SetActive(true);
        }
    }

    bool SceneIsLoaded(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        return scene.IsValid() && scene.isLoaded;
    }
}
