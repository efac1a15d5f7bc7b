/*
 * Follows the player at a fixed offset every frame and turns 180 degrees about its up axis on each
 * activation.
 */
using UnityEngine;

public class WeatherFollowPlayer : Activable
{
    public Vector3 distance;

	void Awake () {
	
	}
	
	void Update () {
		transform.position = GameMaster.player.transform.position + distance;
	}

    public override void Activate()
    {
        transform.Rotate(Vector3.up, 180);
    }
}
