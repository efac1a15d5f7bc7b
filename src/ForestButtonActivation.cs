/*
 * A trigger volume that lowers the linked button when the player's collider enters and raises it
 * when that collider leaves. Any other collider is ignored.
 */
using UnityEngine;

public class ForestButtonActivation : MonoBehaviour
{
	public ForestButtonBehaviour button;
	
	private void OnTriggerEnter(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			this.button.LowerButton();
		}
	}
	
	private void OnTriggerExit(Collider collider)
	{
		if (collider == GameMaster.player.GetComponent<Collider>())
		{
			this.button.RaiseButton();
		}
	}
}
