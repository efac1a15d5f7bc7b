/*
 * Sets the renderer's main texture to a facial expression picked by name from an inspector list.
 */
using UnityEngine;

public class PlayerFacialAnimations : MonoBehaviour 
{	
	[System.Serializable]
	public class FacialExpression
	{
		public string name;
		public Texture2D texture;
	}
	
	public FacialExpression[] facialExpressions;

	void Awake()
	{
		GameMaster.playerFacialAnimations = this;
	}
	
	public void ChangeExpression(string expressionName)
	{	
		bool validExpression = false;
	
		// No break, so with duplicate names the last match's texture is the one left on.
		foreach(FacialExpression facialExpression in facialExpressions)
		{
			if(facialExpression.name == expressionName)
			{
				GetComponent<Renderer>().material.mainTexture = facialExpression.texture;
				validExpression = true;
			}
		}
		
		if(!validExpression)
			Debug.LogWarning("Facial expression " + expressionName + " does not exist.");
	}
}
