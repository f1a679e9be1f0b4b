using UnityEngine;

public abstract class BaseCutscene : MonoBehaviour
{
	// The second skip press must follow the first within this time
	public float SkipConfirmTime = 3f;

	protected float skipConfirmTimer;

	protected virtual void Update()
	{
		if (GameController.Instance == null)
		{
			return;
		}

		if (skipConfirmTimer > 0f)
		{
			skipConfirmTimer -= Time.deltaTime;
			if (skipConfirmTimer <= 0f)
			{
				UIController.Instance.SkipIntro.gameObject.SetActive(false);
			}
		}

		if (GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.Cinematic) && InputController.Instance.GetKeyDown(EInputType.Menu))
		{
			RequestSkip();
		}
	}

	public void RequestSkip()
	{
		if (!CanBeSkipped())
		{
			return;
		}

		if (skipConfirmTimer > 0f)
		{
			skipConfirmTimer = 0f;
			Skip();
		}
		else
		{
			skipConfirmTimer = SkipConfirmTime;
			UIController.Instance.SkipIntro.gameObject.SetActive(true);
		}
	}

	protected abstract void Skip();

	protected virtual bool CanBeSkipped()
	{
		return true;
	}
}
