/*
 * Shows the name and description of a monster's explore ability in a panel that slides 50 units up
 * into place over 0.1 seconds, and back down on Close.
 */
using UnityEngine;

public class FollowerTooltip : MonoBehaviour {
	public tk2dTextMesh AbilityName;
	public tk2dTextMesh Description;
	protected Vector3 originalPosition;
	bool isOpen = false;
	
	void Awake () {
		originalPosition = transform.localPosition;
	}
	
	public void Open( Monster monster ){
		// The slide-in runs only when the panel is closed, so repeated Open calls just refresh the
		// text.
		if( !isOpen )
			PositionTween.StartTween( gameObject, originalPosition + new Vector3(0,-50,0), originalPosition, 0.1f, PositionTween.Type.Linear, 0);
		isOpen = true;
		
		AbilityName.text = Utils.LOCA("Explore Ability") + "\n" + GameDefines.FormatTextAsInfo( monster.ExploreAction.GetComponent<ExploreAbility>().GetName() );
		Description.text = monster.ExploreAction.GetComponent<ExploreAbility>().GetDescription();
		
		gameObject.SetActive( true );
	}
	
	public void Close(){
		// The panel slides down but is not deactivated.
		PositionTween.StartTween( gameObject, originalPosition, originalPosition + new Vector3(0,-50,0), 0.1f, PositionTween.Type.Linear, 0);
		isOpen = false;
	}
}
