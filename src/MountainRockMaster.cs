/*
 * Keeps a spare copy of each of two rocks so that activation can swap the current rocks for fresh
 * ones. Activate gives the spares the originals' names and parents, then destroys the originals.
 * It points both cutscene triggers at the new rocks and enables their colliders, then clones new
 * spares for the next activation.
 */
using UnityEngine;

public class MountainRockMaster : Activable {
	public GameObject rock1;
	public GameObject rock2;
	
	private GameObject rock1Replace;
	private GameObject rock2Replace;
	
	public CutsceneTrigger replace1Trigger;
	public CutsceneTrigger replace2Trigger;
	
	void Awake()
	{
		// Instantiate copies the rock's transform and active state, and reparenting keeps world
		// position, so each spare sits where its rock stood.
		rock1Replace = (GameObject) Instantiate( rock1 );
		rock2Replace = (GameObject) Instantiate( rock2 );
		
		rock1Replace.transform.parent = gameObject.transform;
		rock2Replace.transform.parent = gameObject.transform;
		
		rock1Replace.SetActive( false );
	}
	
	public override void Activate()
	{
		rock1Replace.name = rock1.name;
		rock2Replace.name = rock2.name;
		
		rock1Replace.transform.parent = rock1.transform.parent;
		rock2Replace.transform.parent = rock2.transform.parent;
		
		Destroy( rock1 );
		Destroy( rock2 );
		
		rock1 = rock1Replace;
		rock2 = rock2Replace;
		
		replace1Trigger.triggerer = rock1;
		replace2Trigger.triggerer = rock2;

        replace1Trigger.GetComponent<Collider>().enabled = true;
        replace2Trigger.GetComponent<Collider>().enabled = true;

		rock1Replace = (GameObject) Instantiate( rock1 );
		rock2Replace = (GameObject) Instantiate( rock2 );
		
		rock1Replace.transform.parent = gameObject.transform;
		rock2Replace.transform.parent = gameObject.transform;
		
		rock1.SetActive( true );
	}
}
