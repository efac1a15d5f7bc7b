/*
 * When a collider tagged Totem first hits this object, it frees the listed pieces one at a time,
 * 0.02 seconds apart. Each freed piece is thrown at half the collision's relative velocity.
 */
using UnityEngine;
using System.Collections;

public class ForestBirdDestroy : MonoBehaviour
{
	public GameObject[] pieces;
	
	private bool isBroken;
	private Vector3 collisionVelocity;
	
	private void OnCollisionEnter(Collision collision)
	{
		if (!this.isBroken && collision.collider.tag == "Totem")
		{
			this.collisionVelocity = collision.relativeVelocity;
			
			StartCoroutine(this.BreakBird());

			// Set right after starting the coroutine, before its first wait ends, so any later
			// collisions are ignored and the pieces are released only once.
			this.isBroken = true;
		}
	}
	
	private IEnumerator BreakBird()
	{
		foreach (GameObject piece in this.pieces)
		{
			yield return new WaitForSeconds(0.02f);
			
			piece.GetComponent<Rigidbody>().isKinematic = false;
			// Halving: an impact with relative velocity (6, 0, 0) gives every piece (3, 0, 0).
			piece.GetComponent<Rigidbody>().velocity = this.collisionVelocity / 2;
		}
	}
}
