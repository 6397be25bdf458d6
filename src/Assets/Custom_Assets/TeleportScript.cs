/*
 * Moves a Player-tagged collider that enters the trigger to destination over teleportTime seconds.
 * Meanwhile it eases the global fog toward a target density and colour, plays a one-shot sound and
 * can switch the music on the same AudioSource. Start adds an AudioSource if none is attached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeleportScript : MonoBehaviour
{
    public Transform destination;
    public float teleportTime = 1f;
    public float targetFogDensity = 0.03f;
    public float fogChangeSpeed = 1f;
    public Color targetFogColor = Color.white;
    public float colorChangeSpeed = 1f;

    public AudioClip teleportSound;
    public AudioClip newMusic;

    private AudioSource musicSource;

    private void Start()
    {
        // Get the AudioSource component attached to this GameObject
        musicSource = GetComponent<AudioSource>();

        // If AudioSource is not attached, add one
        if (musicSource == null)
        {
            musicSource = gameObject.AddComponent<AudioSource>();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            StartCoroutine(Teleport(other.transform));
        }
    }

    private IEnumerator Teleport(Transform player)
    {
        float elapsedTime = 0f;
        Vector3 startPosition = player.position;
        // Captured once, so moving destination during the teleport has no effect.
        Vector3 endPosition = destination.position;

        // Play teleport sound
        if (teleportSound != null)
        {
            musicSource.PlayOneShot(teleportSound);
        }

        // Change music if a new music clip is assigned
        if (newMusic != null)
        {
            musicSource.Stop();
            musicSource.clip = newMusic;
            musicSource.Play();
        }

        // The last t in the loop stays below 1, so the lines after the loop snap the position and
        // fog to their final values. A teleportTime of 0 or less skips the loop and snaps at once.
        while (elapsedTime < teleportTime)
        {
            float t = elapsedTime / teleportTime;
            player.position = Vector3.Lerp(startPosition, endPosition, t);
            // Density moves at a fixed rate of fogChangeSpeed per second.
            RenderSettings.fogDensity = Mathf.MoveTowards(RenderSettings.fogDensity, targetFogDensity, fogChangeSpeed * Time.deltaTime);
            // Lerping from the current colour by a per-frame fraction makes the colour approach
            // its target quickly at first and then more slowly.
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, targetFogColor, colorChangeSpeed * Time.deltaTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        player.position = endPosition;
        RenderSettings.fogDensity = targetFogDensity;
        RenderSettings.fogColor = targetFogColor;
    }
}
