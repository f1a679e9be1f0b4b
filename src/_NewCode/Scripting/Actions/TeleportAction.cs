/*
 * Cancels follower exploring, fades to black and asks the game controller for a scripted scene
 * change to TargetMap, delayed 0.1 s past the fade. It then shows the saving sign and finishes.
 */
using UnityEngine;

public class TeleportAction : ScriptAction
{
	public string TargetMap = string.Empty;

	public float FadeoutTime = 0.2f;
	public string TaggedObject;

	public override void StartNode(ScriptImpulse impulse)
	{
        if (PlayerController.Instance.Follower != null)
        {
            PlayerController.Instance.Follower.CancelExploreAction();
        }

		OverlayController.Instance.StartFadeOut(Color.black, FadeoutTime);

		GameController.Instance.StartSceneChange(TargetMap, PlayerController.Instance.PlayerPosition, GameController.SceneChangeType.ScriptedSceneChange, FadeoutTime +0.1f, TaggedObject);

		UIController.Instance.ShowSavingSign();
		Finish();
	}
}
