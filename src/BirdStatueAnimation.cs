/*
 * Drives a statue's open/close animation and its cry sequence through one Animation component and
 * an AudioSource. Awake holds the open clip on its first frame. SetState starts an OpenClose
 * coroutine that waits while isAnimating is set, then plays the open clip forward or in reverse
 * with a matching sound. Activate cross-fades to the cry clip, and Cry plays the cry sound,
 * returns to the open clip in the pose that matches targetState, and clears isAnimating. Both
 * paths share isAnimating, so an open/close request waits until a cry has finished.
 */
using UnityEngine;
using System.Collections;

public class BirdStatueAnimation : Activable {   
    
    Animation birdAnimation;
    public AudioClip birdCry;

    bool isAnimating;
    AudioSource audioSource;
    public AudioClip birdOpen;
    public AudioClip birdClose;

    void Awake () {
        birdAnimation = GetComponent<Animation> ();
        // Speed 0 followed by Play holds the open clip on its first frame, so the statue starts
        // closed and does not move.
        birdAnimation["passaro_metal_open"].speed = 0;
        birdAnimation.Play("passaro_metal_open");
        audioSource = GetComponent<AudioSource> ();
    }

    /// <summary>
    /// currentState is the pose last animated to; targetState is the most recent request, and
    /// several waiting coroutines all read it.
    /// </summary>
    bool currentState;
    bool targetState;
    
    public void SetState (bool isOpen) {
        StartCoroutine (OpenClose(isOpen));
    }
    IEnumerator OpenClose (bool isOpen) {
        // This is set before waiting so that queued calls collapse to the latest request. Once the
        // first coroutine updates currentState, the remaining ones find no difference and exit.
        targetState = isOpen;
        while (isAnimating) {
            yield return null;
        }
        if (targetState != currentState) {
            isAnimating = true;
            currentState = targetState;
            if (targetState) {
                birdAnimation["passaro_metal_open"].speed = 1;
                birdAnimation["passaro_metal_open"].normalizedTime = 0;
                audioSource.clip = birdOpen;
            } else {
                // Closing reuses the open clip, played backward from its end.
                birdAnimation["passaro_metal_open"].speed = -1;
                birdAnimation["passaro_metal_open"].normalizedTime = 1;
                audioSource.clip = birdClose;
            }
            birdAnimation.Play("passaro_metal_open");
            audioSource.Play();
            // At speed ±1 the clip length equals the playback time, so isAnimating clears just as
            // the motion ends.
            yield return new WaitForSeconds (birdAnimation["passaro_metal_open"].length);
            isAnimating = false;
        }
    }
     
    
    public override void Activate () {        
        // This blocks pending OpenClose coroutines until Cry clears the flag 5.5 s later.
        isAnimating = true;
        birdAnimation["passaro_metal_cry"].speed = 1;
        if(birdAnimation["passaro_metal_cry"].time<0) {
            birdAnimation["passaro_metal_cry"].time = 0;
        }
        birdAnimation.CrossFade("passaro_metal_cry", 1f);
        StartCoroutine (Cry());
    }
    IEnumerator Cry () {
        // The cry sound plays 3 s into the cross-fade, and the return to the open clip follows 2 s
        // after that.
        yield return new WaitForSeconds(3);
        AudioSource.PlayClipAtPoint(birdCry, transform.position);
        yield return new WaitForSeconds(2);
        birdAnimation.CrossFade("passaro_metal_open");        
        // normalizedTime 1 is the fully open pose and 0 the closed one, so the statue snaps back
        // to the last requested state.
        if (targetState) {
            birdAnimation["passaro_metal_open"].normalizedTime = 1;
        }else {
            birdAnimation["passaro_metal_open"].normalizedTime = 0;
        }
        yield return new WaitForSeconds(0.5f);
        isAnimating = false;
    }
    
}
