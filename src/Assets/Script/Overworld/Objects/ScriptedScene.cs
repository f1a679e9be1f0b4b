/*
 * Runs an intro cutscene. Start hides the skip button, and base updating is bypassed while
 * IsMainMenu is set. Skip marks the intro as played, closes any open dialogue, hides the skip
 * button, and fades to black over one second while starting a scripted scene change to a fixed
 * scene at the player's current position. It then sets LockContinue on every impulse of the
 * ScriptOwner on this object.
 */
using UnityEngine;

public class ScriptedScene : BaseCutscene
{
    public WorldData WorldData;
    public bool IsMainMenu;

    void Start()
    {
        if( UIController.Instance != null )
        {
            UIController.Instance.SkipIntro.gameObject.SetActive( false );
        }
    }

    protected override void Update()
    {
        if( IsMainMenu )
        {
            return;
        }

        base.Update();
    }

    protected override void Skip()
    {
        ProgressManager.Instance.SetBool("IntroPlayed", true);
        if( DialogueView.Instance.IsOpen )
        {
            DialogueView.Instance.Close();
        }
        
        UIController.Instance.SkipIntro.gameObject.SetActive( false );

        // Skip requires a ScriptOwner on the same object, because its Impulses are iterated below.
        ScriptOwner scriptOwner = GetComponent<ScriptOwner>();

        OverlayController.Instance.StartFadeOut(Color.black, 1.0f);
        GameController.Instance.StartSceneChange("MountainPath_North1",
                                                 (Vector2)PlayerController.Instance.transform.position,
                                                 GameController.SceneChangeType.ScriptedSceneChange, 1.0f);

        foreach (ScriptImpulse impulse in scriptOwner.Impulses)
        {
            impulse.LockContinue = true;
        }
    }
}
