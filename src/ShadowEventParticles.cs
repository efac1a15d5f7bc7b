/*
 * Shows the chase level set in ShadowEventMaster. SetState, called after each state change,
 * chooses which of six particle objects are active, their rates and speeds, which music layers
 * play, how closely and at what offset this object trails the player, and the main camera's shake.
 * FixedUpdate pulls this object toward a jittered point offset from the player. From DYING onward,
 * it also drags the death object toward the player's x and y. Nothing moves while
 * TimeStopObject.isPaused is set.
 */
using UnityEngine;

public class ShadowEventParticles : MonoBehaviour {

	// VARIABLES
    public GameObject death;

    public GameObject particles1;
    public GameObject particles2;
    public GameObject particles3;
    public GameObject particles4;
    public GameObject particles5;
    public GameObject particles6;

    public AudioSource musicLow;
    public AudioSource musicMedium;
    public AudioSource musicHigh;

    /// <summary>
    /// The fraction of the gap closed each fixed step. A value of 1 snaps to the target, and 0.01
    /// closes 1% per step. Awake overwrites the inspector value with 1.
    /// </summary>
    public float speed;
    /// <summary>
    /// Offset from the player that this object aims for.
    /// </summary>
    private Vector3 distance;
    public Vector3 distanceLow;
    public Vector3 distanceMedium;
    public Vector3 distanceHigh;

    public float shakeIntensity;
    /// <summary>
    /// Cleared only in Awake and set only by the DYING branch.
    /// </summary>
    private bool isDying;

    // METHODS
    void Awake()
    {
        particles1.SetActive(false);
        particles2.SetActive(false);
        particles3.SetActive(false);
        particles4.SetActive(false);
        particles5.SetActive(false);
        particles6.SetActive(false);
        distance = distanceLow;
        speed = 1;
        isDying = false;
    }

    void FixedUpdate()
    {
        if (TimeStopObject.isPaused)
            return;

        // The target is the player plus distance plus a random point within shakeIntensity. With
        // speed 0.05 and a 2-unit gap, the object moves 0.1 units this step.
        gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, GameMaster.player.transform.position + distance + Random.insideUnitSphere * shakeIntensity, speed);

        if(isDying)
            death.transform.position = Vector3.Lerp(death.transform.position, new Vector3(GameMaster.player.transform.position.x, GameMaster.player.transform.position.y, death.transform.position.z), 0.03f);
    }

    public void SetState()
    {
        // From NONE through HIGH, every branch sets all six particle objects, so dropping a level
        // turns off the higher ones.
        if(ShadowEventMaster.state == ShadowEventMaster.ShadowState.NONE)
        {
            particles1.SetActive(false);
            particles2.SetActive(false);
            particles3.SetActive(false);
            particles4.SetActive(false);
            particles5.SetActive(false);
            particles6.SetActive(false);
            musicLow.Stop();
            musicMedium.Stop();
            musicHigh.Stop();
            speed = 1;
            distance = distanceLow;
            GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0;
            death.SetActive(false);
        }
        else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.LOW)
        {
            particles1.SetActive(true);
            particles1.GetComponent<ParticleSystem>().emissionRate = 160;
            particles1.GetComponent<ParticleSystem>().startSpeed = 0.3f;
            particles2.SetActive(true);
            particles3.SetActive(true);
            particles3.GetComponent<ParticleSystem>().startSpeed = 1;
            particles4.SetActive(false);
            particles5.SetActive(false);
            particles6.SetActive(false);
            // Music layers stack: LOW plays the low track, MEDIUM adds medium, and HIGH plays all
            // three.
            musicLow.Play();
            musicMedium.Stop();
            musicHigh.Stop();
            speed = 0.01f;
            distance = distanceLow;
            GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.015f;
            death.SetActive(false);
        }
        else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.MEDIUM)
        {
            particles1.SetActive(true);
            particles1.GetComponent<ParticleSystem>().emissionRate = 320;
            particles1.GetComponent<ParticleSystem>().startSpeed = 0.8f;
            particles2.SetActive(true);
            particles3.SetActive(true);
            particles3.GetComponent<ParticleSystem>().startSpeed = 2;
            particles4.SetActive(true);
            particles4.GetComponent<ParticleSystem>().startSpeed = 2;
            particles5.SetActive(false);
            particles6.SetActive(false);
            musicLow.Play();
            musicMedium.Play();
            musicHigh.Stop();
            speed = 0.02f;
            distance = distanceMedium;
            GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.03f;
            death.SetActive(false);
        }
        else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.HIGH)
        {
            particles1.SetActive(true);
            particles1.GetComponent<ParticleSystem>().emissionRate = 640;
            particles1.GetComponent<ParticleSystem>().startSpeed = 1.6f;
            particles2.SetActive(true);
            particles3.SetActive(true);
            particles3.GetComponent<ParticleSystem>().startSpeed = 3;
            particles4.SetActive(true);
            particles4.GetComponent<ParticleSystem>().startSpeed = 3;
            particles5.SetActive(true);
            particles5.GetComponent<ParticleSystem>().startSpeed = 3;
            particles6.SetActive(true);
            musicLow.Play();
            musicMedium.Play();
            musicHigh.Play();
            speed = 0.05f;
            distance = distanceHigh;
            GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.1f;
            death.SetActive(false);
        }
        else if (ShadowEventMaster.state == ShadowEventMaster.ShadowState.DYING)
        {
            // DYING leaves particle rates, start speeds and music as the previous state set them.
            // Only HIGH leads here in ShadowEventMaster.
            particles1.SetActive(true);
            particles2.SetActive(true);
            particles3.SetActive(true);
            particles4.SetActive(true);
            particles5.SetActive(true);
            particles6.SetActive(true);
            speed = 1;
            distance = distanceHigh;
            GameMaster.mainCamera.GetComponent<CameraControl>().shakeIntensity = 0.15f;
            death.SetActive(true);
            death.transform.position = GameMaster.player.transform.position;
            // Starts death at the player, then moves it 6 units down and 1 forward in its own
            // local axes. FixedUpdate then pulls it up toward the player.
            death.transform.Translate(0, -6, 1);
            isDying = true;
        }
    }


}
