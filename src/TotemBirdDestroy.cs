/*
 * On its first collision with a collider tagged Totem, records the relative velocity. It then
 * releases the listed pieces in order, each after its own delay, with each piece's force plus half
 * the impact velocity.
 */
using UnityEngine;
using System.Collections;

public class TotemBirdDestroy : MonoBehaviour
{
	[System.Serializable]
	public class BreakdownPiece
	{
		public float intervalBefore;
		public GameObject birdObject;
		public Vector3 force;
	}
	
	public BreakdownPiece[] pieces;
	
	private bool isBroken;
	private Vector3 collisionVelocity;
	
	private void OnCollisionEnter(Collision collision)
	{
		if (!this.isBroken && collision.collider.tag == "Totem")
		{
			this.collisionVelocity = collision.relativeVelocity;
			
			StartCoroutine(this.BreakBird());
			
			// Set once, so later Totem collisions cannot restart the breakdown.
			this.isBroken = true;
		}
	}
	
	private IEnumerator BreakBird()
	{
		foreach (BreakdownPiece piece in this.pieces)
		{
			// Delays add up. Intervals 0.1 and 0.2 release the pieces at 0.1 and 0.3 seconds after
			// impact.
			yield return new WaitForSeconds(piece.intervalBefore);
			
			piece.birdObject.GetComponent<Rigidbody>().isKinematic = false;
			// Example: force (0, 2, 0) with an impact of (4, 0, 0) gives (2, 2, 0).
			piece.birdObject.GetComponent<Rigidbody>().velocity = piece.force + (this.collisionVelocity / 2);
		}
	}
}
