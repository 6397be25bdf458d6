using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows each text in turn for displayDuration seconds, then waits and loads Scene. Escape loads it
/// right away, and an empty array goes straight to the wait.
/// </summary>
public class TextDisplayController : MonoBehaviour
{
    public Text[] textsToDisplay; // Array of texts to display
    public string Scene; // Name of the scene to load
    public float displayDuration = 3f; // Duration in seconds to display each text
    public float sceneChangeDelay = 5f; // Delay in seconds before changing scene

    private int currentIndex = 0;
    private float timer = 0f;
    private bool isDisplaying = false;

    // Start is called before the first frame update
    void Start()
    {
        // Initially hide all texts
        foreach (Text text in textsToDisplay)
        {
            text.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) // Check if Escape key is pressed
        {
            SceneManager.LoadScene(Scene); // Load the scene
        }

        // timer is not reset after the last text hides. With 3 s texts and a 5 s delay, the scene
        // loads about 2 s after the last text disappears.
        if (currentIndex >= textsToDisplay.Length)
        {
            // All texts displayed, wait for scene change delay
            timer += Time.deltaTime;
            if (timer >= sceneChangeDelay)
            {
                // Change scene after delay
                SceneManager.LoadScene(Scene);
            }
            return;
        }

        // Each text is shown, held for displayDuration, then hidden. The next text appears on the
        // following frame.
        if (!isDisplaying)
        {
            // Display the next text
            DisplayNextText();
        }
        else
        {
            // Update timer and check if display duration is over
            timer += Time.deltaTime;
            if (timer >= displayDuration)
            {
                HideCurrentText();
            }
        }
    }

    // Display the next text in the array
    void DisplayNextText()
    {
        textsToDisplay[currentIndex].gameObject.SetActive(true);
        isDisplaying = true;
        timer = 0f;
    }

    // Hide the currently displayed text
    void HideCurrentText()
    {
        textsToDisplay[currentIndex].gameObject.SetActive(false);
        currentIndex++;
        isDisplaying = false;
    }
}
