/*
 * Scrolls the texture offset of one material on this object's renderer every frame. While
 * TimeStopObject.isPaused is set, the vertical scroll speed eases down to zero and the collider
 * becomes solid. Otherwise the speed eases back up to its starting value and the collider becomes
 * a trigger.
 */
using UnityEngine;

public class AnimateSand : Activable
{
    // VARIABLES
    public string textureName = "_MainTex";
    public int materialIndex = 0;
    private Vector3 uvAnimationRateOriginal;
    public Vector2 uvAnimationRate = new Vector2(0f, 0.1f);
    private Vector2 uvOffset = Vector2.zero;


    // METHODS
    void Awake()
    {
        // Only the y of this saved rate is read later, as the ceiling the speed climbs back to.
        uvAnimationRateOriginal = uvAnimationRate;
    }

    void LateUpdate()
    {
        // The offset keeps accumulating even while the renderer is disabled, so the texture does
        // not jump back when it is shown again.
        uvOffset += (uvAnimationRate * Time.deltaTime);
        if (GetComponent<Renderer>().enabled)
        {
            GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
        if(TimeStopObject.isPaused)
        {
            if(GetComponent<Collider>() != null)
                GetComponent<Collider>().isTrigger = false;
            // The speed changes by at most deltaTime/10 per frame and is clamped at zero. From the
            // default 0.1 it takes about one second to stop, and about one second to recover.
            if (uvAnimationRate.y > 0)
                uvAnimationRate.y -= Mathf.Min(Time.deltaTime / 10, uvAnimationRate.y);
        }
        else
        {
            if (GetComponent<Collider>() != null)
                GetComponent<Collider>().isTrigger = true;
            if (uvAnimationRate.y < uvAnimationRateOriginal.y)
                uvAnimationRate.y += Mathf.Min(Time.deltaTime / 10, uvAnimationRateOriginal.y - uvAnimationRate.y);
        }
    }
}
