using UnityEngine;

/// <summary>
/// On screen combo stats
/// </summary>
public class ComboView : MonoBehaviour
{    
	/// <summary>
	/// The displayed hits
	/// </summary>
	public tk2dTextMesh Hits;
	
	/// <summary>
	/// The displayed damage boost
	/// </summary>
	public tk2dTextMesh Damage;
	
	/// <summary>
	/// The background
	/// </summary>
	public tk2dTiledSprite Background;

	/// <summary>
	/// The slowness of the animation to the correct value
	/// </summary>
	public float UpdateSpeed = 4;
	
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="ComboView"/> is visible
	/// </summary>
	/// <value><c>true</c> if is visible; otherwise, <c>false</c>.</value>
	public bool IsVisible { get; protected set; }
	
	/// <summary>
	/// The currently displayed hits (fluid number)
	/// </summary>
	protected float displayedHits = 0;

	/// <summary>
	/// A value indicating whether this instance is updating
	/// </summary>
	protected bool isUpdating = false;
	
	/// <summary>
	/// Original position of the element
	/// </summary>
	protected Vector3 originPos;

	/// <summary>
	/// The direction, this element goes
	/// </summary>
	protected int direction;


	/// <summary>
	/// Initialize the GUI element after the Awake step
	/// </summary>
	private void Start()
	{
		// Deactivate the GUI element
		this.gameObject.SetActive(false);
	}


	private void Awake()
	{
		originPos = transform.localPosition;
	}
	
	/// <summary>
	/// Show the instance and activate it.
	/// </summary>
	public void Show()
	{
		IsVisible = true;
		this.gameObject.SetActive(true);
		// Every Show restarts the count from 0.
		Clear();

		// Direction flips on the enemy turn, as in ComboMessage.
		direction = CombatController.Instance.Direction;
		if (!CombatController.Instance.IsPlayerTurn) 
		{
			direction *= -1;
		}

		if (direction == 1)
		{
			Hits.anchor = Damage.anchor = TextAnchor.MiddleLeft;
		}
		else
		{
			Hits.anchor = Damage.anchor = TextAnchor.MiddleRight;
			
		}
		// Update pos
		Hits.transform.localPosition = Utils.VectorChangeX(Hits.transform.localPosition, direction * -Mathf.Abs(Hits.transform.localPosition.x));
		Damage.transform.localPosition = Utils.VectorChangeX(Damage.transform.localPosition, direction * -Mathf.Abs(Damage.transform.localPosition.x));

		// Set inverted position
		originPos.x = Mathf.Abs(originPos.x) * -direction;
		Vector3 invertedPos = originPos;
		invertedPos.x += Background.dimensions.x * -direction;

		// Start tween to normal pos
		PositionTween.StartTween(this.gameObject, invertedPos , originPos, 0.1f, PositionTween.Type.Linear);
	}
	
	/// <summary>
	/// Gracefully hide the GUI element.
	/// </summary>
	/// <param name="showAfterwards">Show again afterwards.</param>
	public void Hide(bool showAfterwards = false)
	{
		// Set inverted position
		Vector3 invertedPos = originPos;
		invertedPos.x += Background.dimensions.x * -direction;

		// Start tween to normal pos
		PositionTween.StartTween(this.gameObject, originPos, invertedPos, 0.1f, PositionTween.Type.Linear);

		IsVisible = false;
		if (showAfterwards)
		{
			// 0.2 seconds lets the 0.1-second slide-out finish before sliding back in.
			Timer.StartTimer(this.gameObject, 0.2f, Show);
		}
	}

	/// <summary>
	/// Update the combo hits.
	/// </summary>
	public void UpdateHits()
	{
		isUpdating = true;
	}

	/// <summary>
	/// The GUI element is updated. Also does hits-processing.
	/// </summary>
	protected void Update()
	{
		if (isUpdating)
		{
			// The count rises by UpdateSpeed hits per second. At 4, reaching 8 hits takes 2
			// seconds.
			displayedHits += Time.deltaTime * UpdateSpeed;

			if (displayedHits > CombatController.Instance.ComboMeter.HitCounter)
			{
				// Clamped to HitCounter. If HitCounter is below the displayed value, it snaps
				// straight down.
				displayedHits = CombatController.Instance.ComboMeter.HitCounter;
				isUpdating = false;
			}

			this.UpdateText();
		}
	}
	
	/// <summary>
	/// Update the display.
	/// </summary>
	protected void UpdateText()
	{
		this.Hits.text = Utils.LOCA("Combo") + ": " + GameDefines.FormatTextAsInfo(Mathf.CeilToInt(displayedHits).ToString());
		// Both values round up independently. A displayed 2.3 shows 3 hits but 100 + ceil(11.5) =
		// 112% damage. At rest the values agree.
		this.Damage.text = Utils.LOCA("Damage") + ": " + GameDefines.FormatTextAsInfo((100 + Mathf.CeilToInt(displayedHits * 5)) + "%");
	}

	/// <summary>
	/// Clear the combo hits.
	/// </summary>
	public void Clear()
	{
		// Resets the animation and shows 0 hits and 100% right away.
		displayedHits = 0;
		isUpdating = false;
		this.UpdateText();
	}
} // end of ComboView
