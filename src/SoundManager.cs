using UnityEngine;

// Plays the music and the sound effects. Nothing plays while sound is off.
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance = null;
	private const float MUSIC_DELAY = 0.5f;

	public bool soundOn = true;
	public AudioSource musicSource = null;
	public AudioSource sfxSource = null;

	private void Awake()
	{
		instance = this;
	}

	public void PlayMusic(AudioClip clip, bool loop)
	{
		if (soundOn)
		{
			musicSource.clip = clip;
			musicSource.loop = loop;
			musicSource.Play();
		}
	}

	// Starts the clip, looping, after a short delay.
	public void PlayDelayedMusic(AudioClip clip)
	{
		if (soundOn)
		{
			musicSource.clip = clip;
			musicSource.loop = true;
			musicSource.PlayDelayed(MUSIC_DELAY);
		}
	}

	public void PlaySfx(AudioClip clip)
	{
		if (soundOn)
		{
			sfxSource.PlayOneShot(clip);
		}
	}

	public void stopMusic()
	{
		musicSource.Stop();
	}

	public void stopAll()
	{
		musicSource.Stop();
		sfxSource.Stop();
	}
}
