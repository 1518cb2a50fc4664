/*
 * Central sound helper: plays one-shot clips at world positions through one shared 3D audio source
 * and switches between the inside-ship and outer-space mixer snapshots. Each position method moves
 * the shared source before PlayOneShot, so a clip that is still playing moves with the source when
 * the next call relocates it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;
public class S_SFX : MonoBehaviour
{
    public AudioSource generalAudioSource3D;

    // PlayerShip
    public AudioClip clip_leverPulled;
    public AudioClip clip_bonkSound;

    // Asteroid
    public AudioClip clip_AsteroidDestroyed;

    // Bat
    public AudioClip clip_BatHitsMetal;

    public AudioMixer audioMixer;

    public AudioMixerSnapshot insideShipSnapshot;
    public AudioMixerSnapshot outSpaceSnapshot;
    public void GoOutSpace()
    {
        // Snapshot transitions blend the mixer over 1 second instead of switching at once.
        outSpaceSnapshot.TransitionTo(1);
    }

    public void ReturnToShip()
    {
        insideShipSnapshot.TransitionTo(1);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayerHitsMetalInPosition(Vector3 position)
    {
        generalAudioSource3D.transform.position = position;
        generalAudioSource3D.PlayOneShot(clip_BatHitsMetal);
    }
    
    public void PlayerHitsVoidmiteInPosition(Vector3 position)
    {
        generalAudioSource3D.transform.position = position;
        generalAudioSource3D.PlayOneShot(clip_bonkSound);       
    }

    public void LeverActionedInPosition(Vector3 position)
    {
        generalAudioSource3D.transform.position = position;
        generalAudioSource3D.PlayOneShot(clip_leverPulled);
    }

    public void AsteroidDestroyedInPosition(Vector3 position)
    {
        generalAudioSource3D.transform.position = position;
        generalAudioSource3D.PlayOneShot(clip_AsteroidDestroyed);
    }
}
