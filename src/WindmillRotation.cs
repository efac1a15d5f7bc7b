/*
 * Spins the object about its local z axis at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class WindmillRotation : MonoBehaviour
{
	public float speed;
	
	private void Update()
	{
		this.transform.Rotate(0, 0, this.speed * Time.deltaTime);
	}
}
