using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneChanger : MonoBehaviour 
{
    // Name of the scene to load
    public string sceneName;

    // Function to load the specified scene
    public void ChangeScene()
    {
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Uses a collision rather than a trigger, so both colliders must be solid. Only Player-tagged
    /// objects cause the load.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        // Check if the collided object is the player
        if (collision.gameObject.CompareTag("Player"))
        {
            ChangeScene();
        }
    }
}
