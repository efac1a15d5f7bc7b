/*
 * On load, moves the named animation clip's playback time to a random point between zero and the
 * clip's length.
 */
using UnityEngine;

public class AnimationAtRandomPoint : MonoBehaviour
{
	public string animationName;

	private void Awake()
	{
		this.GetComponent<Animation>()[this.animationName].time = Random.value * this.GetComponent<Animation>()[this.animationName].length;
	}
}
