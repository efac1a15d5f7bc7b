/*
 * Moves the object around an ellipse centred on its starting position. The direction, both radii
 * and the speed are chosen at random on load.
 */
using UnityEngine;

public class WaterBehaviour : MonoBehaviour
{
	private bool isCounterClockwise;
	private float speed;

	// body
	private float progress;
	private float magnitudeX;
	private float magnitudeY;
	private Vector3 root;
	
	private void Awake()
	{
		this.root = this.transform.position;

		// Random.Range with integers excludes the maximum, so this yields 0 or 1, giving an even
		// chance of either direction.
		this.isCounterClockwise = Random.Range(0, 2) == 1;

		// Random.value lies in [0, 1], so the modulo wraps it into [0, 0.075) and each radius
		// lands in [0.025, 0.1).
		this.magnitudeX = Random.value % 0.075f + 0.025f;
		this.magnitudeY = Random.value % 0.075f + 0.025f;

		// Speed in [0.1, 0.2) loops per second, so one loop takes 5 to 10 seconds.
		this.speed = Random.value % 0.1f + 0.1f;
	}
	
	private void Update()
	{
		Vector3 value = this.transform.position;

		if (this.isCounterClockwise)
		{
			// progress is kept in [0, 1) by wrapping, with one unit per full loop.
			this.progress -= this.speed * Time.deltaTime;

			if (this.progress < 0)
			{
				this.progress += 1;
			}

			// At progress 0 the object sits at root plus (0, magnitudeY), the top of the ellipse.
			value.x = this.root.x + (Mathf.Sin(this.progress * 2 * Mathf.PI) * this.magnitudeX);
			value.y = this.root.y + (Mathf.Cos(this.progress * 2 * Mathf.PI) * this.magnitudeY);
		}
		else
		{
			// This is the mirror of the branch above: progress rises instead, so the object
			// travels the ellipse the other way.
			this.progress += this.speed * Time.deltaTime;

			if (this.progress > 1)
			{
				this.progress -= 1;
			}

			value.x = this.root.x + (Mathf.Sin(this.progress * 2 * Mathf.PI) * this.magnitudeX);
			value.y = this.root.y + (Mathf.Cos(this.progress * 2 * Mathf.PI) * this.magnitudeY);
		}

		this.transform.position = value;
	}
}
