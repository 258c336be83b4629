/*
 * Plays a one-shot clip at a world position through a newly instantiated audio object, which
 * destroys itself once the clip's length has counted down.
 */
using UnityEngine;

public class AudioCtl : MonoBehaviour
{
    AudioSource audioSource;
    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private float timer;

    private void Update()
    {
        // The timer starts at zero, but Create sets it to the clip length right after
        // instantiation, before this first runs.
        if (timer > 0) timer -= Time.deltaTime;
        else Destroy(gameObject);
    }

    public static void Create(string name, string suffix, Vector3 position, float volume = 1, float picth = 1)
    {
        // Volume is scaled by the global effect rate and then by 4; for example, 0.3 with seRate
        // 0.5 gives 0.6.
        volume *= GameManager.seRate;
        volume *= 4;//由于原本的音频音量太小所以进行额外的调整，能不改尽量不要改，
        var audioCtl = Game.Instantiate<AudioCtl>(Game.SObj("AudioObj"));
        GameManager.SetObjParent(audioCtl, false);
        audioCtl.transform.position = position;
        audioCtl.audioSource.volume = volume;
        audioCtl.audioSource.pitch = picth;
        var audioClip = Game.Snd(name, suffix);
        audioCtl.audioSource.PlayOneShot(audioClip);
        audioCtl.timer = audioClip.length;
    }
}
