/*
 * Each activation swings the corpse the other way by alternating two named clips, cross-fading
 * over the full length of the clip being started.
 */
using UnityEngine;

public class CorpsesAnimation : Activable
{
	UnityEngine.Animation corpseAnimation;

	bool right;

    void Awake()
	{
		corpseAnimation = gameObject.GetComponent<UnityEngine.Animation>();

		right=true;

	}

	public override void Activate()
	{
		if(right)
		{
			corpseAnimation.CrossFade("corpo_balancando_esq",corpseAnimation["corpo_balancando_esq"].length);
		}
		else
		{
			corpseAnimation.CrossFade("corpo_balancando_dir",corpseAnimation["corpo_balancando_dir"].length);
		}

		right=!right;
	}
}
