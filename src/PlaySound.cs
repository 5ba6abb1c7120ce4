using UnityEngine;

/// <summary>
/// Plays one random clip from Sound through an AudioSource added to the listener's object. Its
/// volume is Volume times the music or SFX level pushed by GameEnvironment.
/// </summary>
public class PlaySound : MonoBehaviour
{
    public AudioClip[] Sound;
    public bool Loop;
    public bool PlayOneTime;
    public bool SFX;

    [Range(0, 1)]
    public float Volume = 1;

    public bool PlayOnStart = true;

    public bool StopOnDisable = true;

	internal static AudioListener Lisner;

	internal AudioSource pAS;

    private bool isStarting;

	bool Pause;

	public void Start()
	{
        isStarting = true;
        if (Sound == null || Sound.Length == 0 )
        {
            // With nothing to play, the component removes itself before any volume handler is
            // subscribed.
            Destroy(this);
            return;
        }

        if (SFX ) GameEnvironment.OnSetSFX += SetVolume;
			else GameEnvironment.OnSetMusic += SetVolume;
        // OnEnable has already run once before Start. This second call sees isStarting set, so it
        // picks the clip again and replays it.
        OnEnable();
	}

	void SetVolume(float Vol)
	{
		if (pAS )
		{
			pAS.volume = Volume * Vol;
		}
	}

	public void OnDisable()
	{
        if (Loop && StopOnDisable ) Stop();
	}

	void OnEnable()
	{
        // Before Start has run, returns early if a source already exists.
        if (!isStarting && pAS) return;
        // With nothing to play there is no source to make; Start removes the component.
        if (Sound == null || Sound.Length == 0) return;
        // Finds the listener again if the cached one is gone, inactive or disabled. The last
        // enabled listener found wins; with none, one is added to the main camera.
        if (!Lisner || !Lisner.gameObject.activeInHierarchy || !Lisner.enabled)
        {
            AudioListener[] n = FindObjectsOfType<AudioListener>();
            AudioListener lst = null;
            foreach (AudioListener ls in n)
            {
                if (ls.enabled) lst = ls;
            }
            if (!lst)
            {
                Lisner = Camera.main.gameObject.AddComponent<AudioListener>();
            } else
            {
                Lisner = lst;
            }
        }
        if (!pAS ) pAS = Lisner.gameObject.AddComponent<AudioSource>();
		
        pAS.clip = Sound[Random.Range(0, Sound.Length)];
		pAS.loop = Loop;
		// Music follows MusicVolume. SFX start at plain Volume until OnSetSFX is raised.
		pAS.volume = Volume * (SFX ? 1 : GameEnvironment.MusicVolume);
		pAS.playOnAwake = PlayOnStart;
		if (PlayOnStart) Play();

	}

    public void PlayClip(int id, float Vol)
    {
        // An id past the end plays the last clip.
        pAS.clip = Sound[Mathf.Min(id, Sound.Length - 1)];
        Play(true);
        pAS.volume = Volume * Vol;
    }

    public void Play() {
		Play(true);
    }

	public void Play(bool RestartPlay)
	{
        if (!pAS ) OnEnable();
		// SFX keep the level that SetVolume or PlayClip gave them.
		if (!SFX) pAS.volume = Volume * GameEnvironment.MusicVolume;

		if (RestartPlay || !pAS.isPlaying) pAS.Play();
		if (PlayOneTime) Destroy(this);
	}

    public void Stop()
    {
        if (pAS ) pAS.Stop();
    }

	void OnDestroy()
    {
        // The source sits on the listener's object, not this one, so it has to be destroyed
        // explicitly. A one-time sound keeps it until its clip has played.
        if (pAS) Destroy(pAS, PlayOneTime ? pAS.clip.length : 0);

		if (SFX ) GameEnvironment.OnSetSFX -= SetVolume;
			else GameEnvironment.OnSetMusic -= SetVolume;
	}
}
