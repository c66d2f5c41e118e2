using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : SingeltonBase<SoundManager>
{
    // One clip for each GameManager.SoundState.
    public AudioClip[] sounds;
    public AudioClip menuBgSound, hornSound, wiperSound;

    private AudioSource Source
    {
        get { return GetComponent<AudioSource>(); }
    }

    /// <summary>
    /// Plays the clip of the game's current sound state while sound is on.
    /// </summary>
    public void PlaySound()
    {
        if (UserPrefs.isSound)
            Source.PlayOneShot(sounds[(int)GameManager.Instance.GetSoundState()]);
    }

    public void PlayMenuBgSound()
    {
        Source.clip = menuBgSound;
        Source.loop = true;
        Source.Play();
    }

    public void CarHorn()
    {
        if (UserPrefs.isSound)
            Source.PlayOneShot(hornSound);
    }

    public void Wiper()
    {
        if (UserPrefs.isSound)
            Source.PlayOneShot(wiperSound);
    }

    public void StopLevelCompleteSound()
    {
        Source.Stop();
    }
}
