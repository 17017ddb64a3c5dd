using UnityEngine;

/// <summary>
/// Description: Plays music tracks and fades between them
/// </summary>
public class SimpleMusicManager : MonoBehaviour
{
    public static SimpleMusicManager Instance;

    public AudioSource musicPrefab;
    public AudioClip startingMusic;
    private AudioSource currentSource;

    private void Awake()
    {
        // The first manager persists across scenes; a duplicate is destroyed, but its
        // startingMusic still goes to the surviving Instance.
        if (!Instance)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);

        //if there is a starting clip, play it
        if (startingMusic)
            Instance.PlayMusic(startingMusic);
    }

    /// <summary>
    /// Same clip and volume does nothing; same clip at a new volume only fades; otherwise the old
    /// source fades out while the new one starts.
    /// </summary>
    public void PlayMusic(AudioClip newMusic, float volume = 1.0f)
    {
        //exits this if the new clip is already playing and volume is the same (Security for no clip)
        if (currentSource && newMusic == currentSource.clip && volume == currentSource.volume)
            return;

        //check if music is already playing (Security for no clip)
        if(currentSource && newMusic == currentSource.clip)
        {
            StartCoroutine(FadeTo(currentSource, volume)); //Fade to new volume
            return;
        }

        if(currentSource)
        {
            // The new source starts at full target volume with no fade-in.
            StartCoroutine(FadeAndStop(currentSource));
        }

        AudioSource newSource = null;
        // Without a prefab a bare looping source is made; a prefab keeps its own loop setting.
        if (musicPrefab)
            newSource = Instantiate(musicPrefab);
        else
        {
            newSource = new GameObject().AddComponent<AudioSource>();
            newSource.loop = true;
        }

        //Make child of Simple Music manager
        newSource.gameObject.transform.parent = this.transform;
        newSource.clip = newMusic;
        newSource.volume = volume;
        // newMusic is dereferenced here, so it must not be null.
        newSource.gameObject.name = newMusic.name;
        newSource.Play();
        currentSource = newSource;
    }

    System.Collections.IEnumerator FadeAndStop(AudioSource source)
    {
        float startTime = Time.time;
        float endTime = startTime + 0.15f;
        float startingVolume = source.volume;

        // Fades last 0.15 s; halfway, at 0.075 s, the volume is half the starting value.
        while (Time.time <= endTime)
        {
            //Percentage that specifies how much to fade based on how much time has passed
            source.volume = Mathf.Lerp(startingVolume, 0, (Time.time - startTime) / 0.15f);
            yield return null; //wait a frame
        }
        // The last frame may end before the lerp reaches 1, so pin the final volume.
        source.volume = 0;
        Destroy(source.gameObject);
    }

    System.Collections.IEnumerator FadeTo(AudioSource source, float newVolume)
    {
        float startTime = Time.time;
        float endTime = startTime + 0.15f;
        float startingVolume = source.volume;

        while (Time.time <= endTime)
        {
            //Percentage that specifies how much to fade based on how much time has passed
            source.volume = Mathf.Lerp(startingVolume, newVolume, (Time.time - startTime) / 0.15f);
            yield return null; //wait a frame
        }
        source.volume = newVolume;
    }
}
