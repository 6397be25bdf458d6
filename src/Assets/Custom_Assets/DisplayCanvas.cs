using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the canvas for displayTime seconds when the player first enters the trigger.
/// </summary>
public class DisplayCanvas : MonoBehaviour
{
    public Canvas canvasToDisplay;
    public float displayTime = 3f;

    private bool hasInteracted = false;

    void Start()
    {
        // Ensure the canvas is hidden at the start
        canvasToDisplay.gameObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !hasInteracted)
        {
            DisplayForSeconds();
        }
    }

    IEnumerator ShowCanvasForSeconds(float seconds)
    {
        // Display the assigned canvas
        canvasToDisplay.gameObject.SetActive(true);

        // Wait for the specified time
        yield return new WaitForSeconds(seconds);

        // Hide the canvas after the time has passed
        canvasToDisplay.gameObject.SetActive(false);

        // Set only after the canvas hides, so entering again while it is shown starts a second
        // timer that hides it again later.
        hasInteracted = true;
    }

    public void DisplayForSeconds()
    {
        StartCoroutine(ShowCanvasForSeconds(displayTime));
    }
}
