using UnityEngine;

/// <summary>
/// Plays the music and the effect sounds, each on its own AudioSource; clips come from Resources
/// "Sound/NAME".
/// </summary>
public class PLAudioManager : MonoBehaviour
{
	private AudioSource BGMSource;
	private AudioSource EffectSource;

	protected static System.WeakReference s_Instance = new System.WeakReference(null);
	public static PLAudioManager Instance
	{
		get { return (PLAudioManager)s_Instance.Target; }
	}

	void Awake()
	{
		s_Instance.Target = this;

		BGMSource = gameObject.AddComponent<AudioSource>();
		BGMSource.loop = true;
		EffectSource = gameObject.AddComponent<AudioSource>();
	}

	// Turns the music on or off; a muted source keeps its clip.
	public void PlayBGM(bool InOn)
	{
		BGMSource.mute = !InOn;
	}

	public void PlayEffectSound(bool InOn)
	{
		EffectSource.mute = !InOn;
	}

	public void PlayBGM(string InName)
	{
		BGMSource.clip = Resources.Load("Sound/" + InName) as AudioClip;
		BGMSource.Play();
	}

	public void PlayAudioClip(string InName)
	{
		EffectSource.PlayOneShot(Resources.Load("Sound/" + InName) as AudioClip);
	}
}
