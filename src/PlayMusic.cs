/*
 * Plays the assigned clip through the shared SimpleMusicManager, creating that manager on demand.
 */
using UnityEngine;

/// <summary>
/// Description: Starts a music track
/// </summary>
public class PlayMusic : MonoBehaviour
{
    [Range(0, 1)]
    public float volume = 1f;
    public bool playOnAwake = true;
    public AudioClip musicFile;

    private void Awake()
    {
        if (playOnAwake)
            PlayMusicFile();
    }

    public void PlayMusicFile()
    {
        if (!musicFile)
            return;

        if (!SimpleMusicManager.Instance)
        {
            // Adding the component runs its Awake, which sets Instance before the PlayMusic call
            // below.
            GameObject gO = new GameObject();
            gO.name = "SimpleMusicManager";
            gO.AddComponent<SimpleMusicManager>();
        }

        SimpleMusicManager.Instance.PlayMusic(musicFile, volume);
    }
}
