/*
 * Starts this object's tk2dSpriteAnimator playing as soon as the object awakes.
 */
using UnityEngine;
using HutongGames.PlayMaker;


public class PlayAnimationOnAwake : MonoBehaviour
{
    tk2dSpriteAnimator animator;
	void Awake ()
    {
        animator = GetComponent<tk2dSpriteAnimator>();
        animator.Play();
	}
}
