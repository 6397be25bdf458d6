/*
 * Plays a transition and then changes scenes. The button handler starts a coroutine that fires the
 * Animator's Start trigger, waits transitionTime seconds so the animation can play, and loads
 * sceneToLoad in Single mode, which replaces all open scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class MenustartButton : MonoBehaviour
{
    public string sceneToLoad;
    public Animator transition;
    public float transitionTime = 1f;


    IEnumerator ChangeScene()
    {
        transition.SetTrigger("Start");

        yield return new WaitForSeconds(transitionTime);

        SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Single);
    }

    // Function to load the specified scene
    public void ChangeSceneButton()
    {
        StartCoroutine(ChangeScene());
        // This logs immediately, before the wait and the load.
        Debug.Log("scene Changed");
    }
}
