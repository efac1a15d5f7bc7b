/*
 * Drives a Light's intensity between minIntensity and maxIntensity. While toggled on by Activate,
 * the intensity follows a sine wave whose clock ticks at a randomly jittered rate. While toggled
 * off, it decays toward minIntensity.
 */
using UnityEngine;

public class CemeteryLightFlicker : Activable {

	// VARIABLES

    public float minIntensity;
    public float maxIntensity;
    public float frequency;
    public float randomize;
    private float randomizeValue;

    private float progress;
    private float progressTime;

    private bool activated;

    private Light lightComponent;

    // METHODS

    void Awake()
    {
        lightComponent = GetComponent<Light>();
        lightComponent.intensity = minIntensity;
        progress = 0;
        progressTime = 0;
        activated = false;
    }

    void Update()
    {
        // The clock advances by deltaTime times a factor between 1 and 1+randomize. With randomize
        // 0.5, the wave runs up to 50% faster on random frames.
        progressTime += Time.deltaTime * (1 + Random.value * randomize);
        if(activated)
        {
            progress = (Mathf.Sin(frequency * progressTime) + 1) / 2;
        }
        else
        {
            // Closes 10% of the remaining gap each frame, so the fade speed depends on frame rate.
            progress = Mathf.Lerp(progress, 0, 0.1f);
        }
        lightComponent.intensity = Mathf.Lerp(minIntensity, maxIntensity, progress);
    }

    public override void Activate()
    {
        activated = !activated;
    }
}
