/*
 * Animates a button down or up by 0.1 units over about one second with cosine easing. Lowering
 * locks player control, moves the button, and then flips the active state of every listed
 * campfire, shadow and wall. It then runs the cutscene and, after particleInterval, toggles each
 * particle system's emission between zero and particleEmissionRate. Raising only moves the button
 * back. Both coroutines compute their endpoints from buttonRoot, which is captured once on load.
 */
using UnityEngine;
using System.Collections;

public class ForestButtonBehaviour : Activable
{
	public GameObject[] campfires;
	public GameObject[] shadows;
	public float particleEmissionRate;
	public GameObject[] particles;
	public GameObject[] walls;
	public float particleInterval;
	
	public CutsceneTrigger cutscene;
	
	private Vector3 buttonRoot;
	
	private void Awake()
	{
		// This is the rest position. Both the lowered target and the raised end are derived from
		// it rather than from the current position.
		this.buttonRoot = this.transform.position;
	}
	
	public void LowerButton()
	{
		StartCoroutine(this.LowerButtonCoroutine());
	}
	
	private IEnumerator LowerButtonCoroutine()
	{
		// Control is locked here and is not unlocked anywhere in this coroutine.
		GameMaster.playerMovement.SetState(PlayerMovement.PlayerState.CONTROL_LOCKED);
		
		Vector3 loweredPosition = this.buttonRoot;
		
		loweredPosition.y -= 0.1f;
		
		float progress = 0;
		float time = 1f;
		
		while (time > 0)
		{
			// time counts down from 1, so progress eases from 0 toward 1. Time 1 gives 0, time 0.5
			// gives 0.5, and the loop exits once time drops to 0 or below, so the last frame sits
			// just short of 1.
			progress = 0.5f + (Mathf.Cos(time * Mathf.PI) / 2);
			
			this.gameObject.transform.position = Vector3.Lerp(this.buttonRoot, loweredPosition, progress);
			
			yield return null;
			
			time -= Time.deltaTime;
		}
		
		foreach (GameObject campfire in this.campfires)
		{
			// This toggles rather than sets, so a second press reverses the first one's effect.
			campfire.SetActive(!campfire.activeInHierarchy);
		}
		
		foreach (GameObject shadow in this.shadows)
		{
			shadow.SetActive(!shadow.activeInHierarchy);
		}
		
		foreach (GameObject wall in this.walls)
		{
			wall.SetActive(!wall.activeInHierarchy);
		}
		
		cutscene.Run();
		
		yield return new WaitForSeconds(this.particleInterval);
		
		foreach (GameObject particle in this.particles)
		{
			// An emitting system is silenced and a silent one is set to particleEmissionRate, so
			// each press reverses the previous state.
			if (particle.GetComponent<ParticleSystem>().emissionRate > 0)
			{
				particle.GetComponent<ParticleSystem>().emissionRate = 0;
			}
			else
			{
				particle.GetComponent<ParticleSystem>().emissionRate = this.particleEmissionRate;
			}
		}
	}
	
	public void RaiseButton()
	{
		StartCoroutine(this.RaiseButtonCoroutine());
	}
	
	private IEnumerator RaiseButtonCoroutine()
	{
		Vector3 loweredPosition = this.buttonRoot;
		
		loweredPosition.y -= 0.1f;
		
		float progress = 0;
		float time = 1f;
		
		while (time > 0)
		{
			progress = 0.5f + (Mathf.Cos(time * Mathf.PI) / 2);
			
			// Uses the same easing curve as lowering, with the endpoints swapped so the button
			// returns to buttonRoot.
			this.gameObject.transform.position = Vector3.Lerp(loweredPosition, this.buttonRoot, progress);
			
			yield return null;
			
			time -= Time.deltaTime;
		}
	}
}
