/*
 * Plays the sound named by audioID when a ball hits or enters this object. It uses a
 * CollisionAnnouncer's events when one is set, and otherwise Unity's own collision and trigger
 * callbacks. With useVolumeScale, the volume falls off linearly with distance from the main
 * camera.
 */
using UnityEngine;

public class CollisionAudioController : MonoBehaviour
{
    public string audioID;
    public CollisionAnnouncer announcer;
    public bool useOnTrigger;
    public bool useVolumeScale;

    public float maxAudibleDistance = 80f;


    // Use this for initialization
    void Start()
    {
        // useOnTrigger selects exactly one announcer event, so the other kind of contact plays
        // nothing.
        if (audioID != null && announcer != null)
        {
            if (useOnTrigger)
            {
                announcer.OnTrigger += PlayTriggerSound;
            }
            else
            {
                announcer.OnCollision += PlayCollisionSound;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only objects named Ball, in any letter case, count, and only when no announcer is set.
        // With an announcer, sounds come solely through its events.
        if (collision.gameObject.name.Equals("Ball", System.StringComparison.OrdinalIgnoreCase) && announcer == null)
            PlayCollisionSound(collision, gameObject);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name.Equals("Ball", System.StringComparison.OrdinalIgnoreCase) && announcer == null)
            PlayTriggerSound(GetComponent<Collider>(), col);
    }

    void PlayCollisionSound(Collision collision, GameObject thisObject)
    {
        float volumeValue = 0;
        if (useVolumeScale)
        {
            volumeValue = getVolumeScale();

            // A volume of zero (out of range or no main camera) skips playback entirely.
            if(volumeValue > 0)
            {
                SelneRa.AudioController.PlaySFX(audioID, false, "SFX", volumeValue, 1f, 0f);
            }
        }
        else
        {
            SelneRa.AudioController.PlaySFX(audioID, false, "SFX", 1f, 1f, 0f);
        }
        
    }

    void PlayTriggerSound(Collider col1, Collider col2)
    {
        float volumeValue = 0;
        if (useVolumeScale)
        {
            volumeValue = getVolumeScale();
        
            if (volumeValue > 0)
            {                
                SelneRa.AudioController.PlaySFX(audioID, false, "SFX", volumeValue, 1f, 0f);
            }
        }
        else
        {
            SelneRa.AudioController.PlaySFX(audioID, false, "SFX", 1f, 1f, 0f);
        }
    }

    float getVolumeScale()
    {
        float dist = 0;
        float volumeValue = 0;
        if (Camera.main != null)
        {
            dist = Vector3.Distance(gameObject.transform.position, Camera.main.transform.position);
            if (dist < maxAudibleDistance)
            {
                // Linear falloff: with the default maxAudibleDistance of 80, a distance of 20
                // gives 0.75, and any distance of 80 or more gives 0.
                volumeValue = 1 - (dist / maxAudibleDistance);
            }
        }
        return volumeValue;
    }
}
