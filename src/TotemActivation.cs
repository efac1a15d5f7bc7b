/*
 * On activation, switches every renderer on this object and its children to the cracked texture
 * and waits half a second. It then releases each piece in order, waiting that piece's
 * intervalBefore before giving it force as its velocity.
 */
using UnityEngine;
using System.Collections;

public class TotemActivation : Activable
{
	[System.Serializable]
	public class BreakdownPiece
	{
		public float intervalBefore;
		public GameObject totemObject;
		public Vector3 force;
	}

	public Texture crackedTexture;
	public BreakdownPiece[] pieces;

	public override void Activate()
	{
		StartCoroutine(this.BreakTotem());
	}

	private IEnumerator BreakTotem()
	{
		// change texture
		foreach (Renderer childRenderer in this.transform.GetComponentsInChildren<Renderer>())
		{
			// Renderer.material gives each renderer its own material instance, so the shared
			// material is left unchanged.
			childRenderer.material.SetTexture("_MainTex", this.crackedTexture);
		}

		// break
		yield return new WaitForSeconds(0.5f);

		foreach (BreakdownPiece piece in this.pieces)
		{
			// Delays add up. Intervals 0, 0.2 and 0.3 release the pieces at 0.5, 0.7 and 1.0
			// seconds after activation.
			yield return new WaitForSeconds(piece.intervalBefore);

			piece.totemObject.GetComponent<Rigidbody>().isKinematic = false;
			piece.totemObject.GetComponent<Rigidbody>().velocity = piece.force;
		}
	}
}
