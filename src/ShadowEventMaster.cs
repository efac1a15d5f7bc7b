/*
 * Runs a chase sequence. Pursuit toggles on and off through Activate or the player entering this
 * trigger. While pursuing and not paused, it counts the seconds the player stays unhidden and
 * steps a static ShadowState up or down one level per frame against the thresholds, calling
 * ShadowEventParticles.SetState after each change. Staying hidden for hideRecoverTime zeroes the
 * count, so the state falls back. Passing the death threshold from HIGH starts Die, which respawns
 * the player and resets to NONE. These fields are static so other scripts can read them.
 */
using UnityEngine;
using System.Collections;

public class ShadowEventMaster : Activable
{
    // VARIABLES

    [Tooltip("The position the player will be sent to one he dies.")] public GameObject respawnPosition;

    [Tooltip("Time in seconds it changes from None to Low.")] public float shadowTreshholdLow;
    [Tooltip("Time in seconds it changes from Low to Medium.")] public float shadowTreshholdMedium;
    [Tooltip("Time in seconds it changes from Medium to High.")] public float shadowTreshholdHigh;
    [Tooltip("Time in seconds it takes for the player to die.")] public float shadowTreshholdDeath;

    /// <summary>
    /// Seconds of unhidden pursuit. Paused frames and frames outside a pursuit add nothing.
    /// </summary>
    private float timeWithoutHiding;

    public static bool arePursuing;
    public static bool isHiding;
    /// <summary>
    /// Seconds hidden without a break. Any unhidden frame resets it to 0.
    /// </summary>
    private float timeHidden;
    public float hideRecoverTime = 1;

    [Tooltip("The object with the Shadow Event Particles script.")] public ShadowEventParticles shadowEventParticles;

    public enum ShadowState { NONE, LOW, MEDIUM, HIGH, DYING };

    public static ShadowState state = ShadowState.NONE;


    void Awake()
    {
        // A new scene's event starts with no pursuit and the player not hidden, whatever the last
        // scene left in these static flags.
        state = ShadowState.NONE;
        arePursuing = false;
        isHiding = false;
    }
    // METHODS
    void Update()
    {
        if (arePursuing)
        {
            if (TimeStopObject.isPaused)
                return;

            if (isHiding)
            {
                timeHidden += Time.deltaTime;
                // After one second hidden (the default), the count is zeroed and stays zero while
                // the player remains hidden. The state then drops one level per frame, for example
                // HIGH, MEDIUM, LOW, NONE over three frames.
                if(timeHidden >= hideRecoverTime)
                    timeWithoutHiding = 0;
            }
            else
            {
                timeWithoutHiding += Time.deltaTime;
                timeHidden = 0;
            }

            // Each frame checks only the current level's two neighbours. It moves up when the time
            // is strictly above the next threshold and down when strictly below the current one.
            // With thresholds 5, 10, 15 and 20, the state reaches LOW at 5.1 s and DYING past 20
            // s.
            if (state == ShadowState.NONE)
            {
                if (timeWithoutHiding > shadowTreshholdLow)
                {
                    state = ShadowState.LOW;
                    shadowEventParticles.SetState();
                }
            }
            else if (state == ShadowState.LOW)
            {
                if (timeWithoutHiding < shadowTreshholdLow)
                {
                    state = ShadowState.NONE;
                    shadowEventParticles.SetState();
                }
                else if (timeWithoutHiding > shadowTreshholdMedium)
                {
                    state = ShadowState.MEDIUM;
                    shadowEventParticles.SetState();
                }
            }
            else if (state == ShadowState.MEDIUM)
            {
                if (timeWithoutHiding < shadowTreshholdMedium)
                {
                    state = ShadowState.LOW;
                    shadowEventParticles.SetState();
                }
                else if (timeWithoutHiding > shadowTreshholdHigh)
                {
                    state = ShadowState.HIGH;
                    shadowEventParticles.SetState();
                }
            }
            else if (state == ShadowState.HIGH)
            {
                if (timeWithoutHiding < shadowTreshholdHigh)
                {
                    state = ShadowState.MEDIUM;
                    shadowEventParticles.SetState();
                }
                else if (timeWithoutHiding > shadowTreshholdDeath)
                {
                    // DYING has no branch here, so the state holds until Die resets it.
                    state = ShadowState.DYING;
                    // StartCoroutine runs Die up to its first wait immediately, so control is
                    // locked in this same frame.
                    StartCoroutine(Die());
                    shadowEventParticles.SetState();
                }
            }
        }
    }

    /// <summary>
    /// Locks control, waits 1.5 s, fades to black over 0.5 s, then moves the player while the
    /// screen is black. It then resets the count and state, frees control, faces the player right,
    /// and fades back in over 2 s after one more second.
    /// </summary>
    IEnumerator Die()
    {
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
        yield return new WaitForSeconds(1.5f);
        GameMaster.screenFade.FadeOut(0.5f, Color.black);
        yield return new WaitForSeconds(0.5f);
        GameMaster.player.transform.position = respawnPosition.transform.position;
        timeWithoutHiding = 0;
        state = ShadowState.NONE;
        shadowEventParticles.SetState();
        GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.STANDING);
        GameMaster.playerAnimations.Turn(PlayerAnimations.TurnDirection.RIGHT);
        yield return new WaitForSeconds(1);
        GameMaster.screenFade.FadeIn(2f, Color.black);
        yield return new WaitForSeconds(1);
    }

    public override void Activate()
    {
        arePursuing = !arePursuing;
    }

    /// <summary>
    /// Each entry by the player toggles pursuit, so passing through twice ends it.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider == GameMaster.player.GetComponent<Collider>())
        {
            arePursuing = !arePursuing;
        }
    }
}
