/*
 * Moves a tk2d camera each frame toward a target chosen by game state: the player while exploring,
 * a combat framing during fights. Movement eases in during the combat intro and otherwise closes a
 * fraction of the gap each frame. A shake offset is then added, and the result is clamped to the
 * tilemap bounds and rounded to whole units. Shakes travel between random points on a circle until
 * their time runs out and the offset returns to zero. A cached screen-space position of the UI
 * origin is refreshed after screen resizes.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dCamera))]
public class CameraController : MonoBehaviour {

	public GameObject CamContainer;
	[SerializeField]
	private Camera finalCamera;
	[SerializeField]
	private Transform UIOrigin;

	public tk2dTileMap Map { get; protected set; }
	public tk2dTileMap Map2 { get; protected set; }

	public int tileSize = 16;
	public Vector3 CurrentPos { get; protected set; }

	public float smoothing = 5f;

	/// <summary>
	/// Delegates to GameController's camera reference instead of keeping a static field.
	/// </summary>
	public static CameraController Instance {
		get {
			return GameController.Instance.Camera;
		}
	}

	public tk2dCamera TKCamera { get; protected set; }

	private bool isShaking;

	private float shakeStrength;
	private float shakeRemainingDuration;
	private float shakeDuration;

	/// <summary>
	/// Shake legs per second: the travel percent grows by deltaTime times this value, so 10 makes
	/// each leg last 0.1 s.
	/// </summary>
	public float shakeFrequency = 10f;
	private float currentShakeAngle;

	private float currentShakeTravelPercent;
	private Vector2 lastShakeTarget;
	private Vector2 currentShakeTarget;
	private Vector2 currentShakeOffset;

	private Vector3 posBeforeCombat;
	private float startCombatTime;

	private Vector2 relativeOriginScreenSpace;
	private float cachedScreenWidth;
	private float cachedScreenHeight;
	private bool bRelativeOriginDirty;

	public CameraBlurTween CameraBlur { get; protected set; }

	/// <summary>
	/// CamContainer survives scene loads, and AssignMap picks up the tilemaps of the current scene.
	/// </summary>
	void Start() {
		TKCamera = GetComponent<tk2dCamera>();
		CameraBlur = GetComponent<CameraBlurTween>();
		DontDestroyOnLoad(CamContainer);
		AssignMap();
	}

	/// <summary>
	/// Stores the start point and the time for the intro ease in Update.
	/// </summary>
	public void StartCombat() {
		posBeforeCombat = CurrentPos;
		startCombatTime = Time.time;
		CameraBlur.StartBlur(1.5f);
	}

	/// <summary>
	/// Looks up the tagged tilemaps; a missing tag leaves the previous map in place.
	/// </summary>
	public void AssignMap() {
		var mapGo = GameObject.FindWithTag("Tilemap");
		if (mapGo != null) {
			Map = mapGo.GetComponent<tk2dTileMap>();
		}

		mapGo = GameObject.FindWithTag("Tilemap2");
		if (mapGo != null) {
			Map2 = mapGo.GetComponent<tk2dTileMap>();
		}
	}

	/// <summary>
	/// With Map null, Update returns before moving or clamping the camera.
	/// </summary>
	public void ClearMap() {
		Map = null;
	}

	public void SetPosition(Vector3 pos) {
		CurrentPos = pos;
		transform.position = CurrentPos;
	}

	void Update() {
		// A size change only marks the origin dirty. It is recomputed on the first later frame
		// whose size matches the cached one, so a resize that spans several frames is measured
		// once.
		if (Screen.width != cachedScreenWidth || Screen.height != cachedScreenHeight) {
			cachedScreenWidth = Screen.width;
			cachedScreenHeight = Screen.height;

			bRelativeOriginDirty = true;
		}
		else if (bRelativeOriginDirty) {
			relativeOriginScreenSpace = finalCamera.WorldToScreenPoint(UIOrigin.position);
			bRelativeOriginDirty = false;
		}

		if (Map == null) {
			return;
		}

		// With screen shake disabled, the offset stops updating but keeps its last value.
		if (isShaking && !OptionsManager.Instance.OptionsData.DisableScreenShake) {
			shakeRemainingDuration = Mathf.Max(0, shakeRemainingDuration - Time.deltaTime);
			currentShakeTravelPercent = Mathf.Clamp(currentShakeTravelPercent + Time.deltaTime * shakeFrequency, 0, 1);
			currentShakeOffset = Vector2.Lerp(lastShakeTarget, currentShakeTarget, currentShakeTravelPercent);
			// A leg that ends at zero offset ends the shake; otherwise a new leg starts from the
			// point just reached.
			if (currentShakeTravelPercent >= 1) {
				if (currentShakeTarget == Vector2.zero) {
					isShaking = false;
				}
				else {
					StartNewShakeTravel();
				}
			}
		}
		if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic) ||
				GameStateManager.Instance.UpdateCameraInCinematic) {
			if (!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.PreparingChangeScene) &&
				!GameStateManager.Instance.State.IsState(GameStateManager.GameStates.NavigateCamera)) {

				Vector3 targetPos = GetTargetPos();
				if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat)
					&& GameController.Instance.Combat.State.CurrentState.ID <= CombatController.CombatStates.Intro) {
					// Holds still for 0.5 s, then eases in quadratically over 1 s: at 1.0 s
					// elapsed the weight is 0.5 squared, which is 0.25.
					var combatTime = Mathf.Pow(Mathf.Clamp(Time.time - startCombatTime - 0.5f, 0, 1), 2);
					CurrentPos = Vector3.Lerp(posBeforeCombat, targetPos, combatTime);
				}
				else {
					var diff = targetPos - CurrentPos;
					// E.g. a diff.x of 100 with smoothing 5 and deltaTime 0.016 moves 8 units. A
					// diff.x of 0.5 computes 0.04, which is raised to 1 and then capped to 0.5, so
					// the camera lands exactly. A zero diff stays zero, because the cap is 0.
					Vector3 travel = diff * smoothing * Time.deltaTime;
					// Make sure we do move at least ONE pixel (screen space speed).
					travel.x = Mathf.Sign(travel.x) * Mathf.Max(1, Mathf.Abs(travel.x));
					travel.y = Mathf.Sign(travel.y) * Mathf.Max(1, Mathf.Abs(travel.y));
					// Make sure we don't travel more than the distance we need to move.
					travel.x = Mathf.Sign(travel.x) * Mathf.Min(Mathf.Abs(diff.x), Mathf.Abs(travel.x));
					travel.y = Mathf.Sign(travel.y) * Mathf.Min(Mathf.Abs(diff.y), Mathf.Abs(travel.y));
					CurrentPos += travel;
				}
			}
		}

		// Clamps the position so the view, scaled by zoom, stays inside the tilemap, rounds it to
		// whole units and fixes z at -200. The shake offset is added before the clamp, so near a
		// map edge part of the shake is cut off.
		var mapOrigin = Map.data.tileOrigin;
		var mapEnd = new Vector3(mapOrigin.x + Map.width * tileSize, mapOrigin.y + Map.height * tileSize, 0f);
		var camWidth = TKCamera.ScreenExtents.width * (1.0f / TKCamera.ZoomFactor);
		var camHeight = TKCamera.ScreenExtents.height * (1.0f / TKCamera.ZoomFactor);

		transform.position = new Vector3(
			Mathf.Round(Mathf.Clamp(CurrentPos.x + currentShakeOffset.x, mapOrigin.x + camWidth / 2.0f, mapEnd.x - camWidth / 2.0f)),
			Mathf.Round(Mathf.Clamp(CurrentPos.y + currentShakeOffset.y, mapOrigin.y + camHeight / 2.0f, mapEnd.y - camHeight / 2.0f)),
			-200f);
	}

	/// <summary>
	/// During the combat intro the target is the midpoint of player and enemy, raised by 64 units;
	/// later in combat it is the combat player position; outside combat it is the player's physics
	/// position. The result is clamped to the map in the same way as the final position.
	/// </summary>
	private Vector3 GetTargetPos() {
		var mapOrigin = Map.data.tileOrigin;
		var mapEnd = new Vector3(mapOrigin.x + Map.width * tileSize, mapOrigin.y + Map.height * tileSize, 0f);
		var camWidth = TKCamera.ScreenExtents.width * (1.0f / TKCamera.ZoomFactor);
		var camHeight = TKCamera.ScreenExtents.height * (1.0f / TKCamera.ZoomFactor);
		Vector3 pos;
		if (GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Combat) ||
			GameStateManager.Instance.IsCombatPopupOpen()) {
			if (GameController.Instance.Combat.State.CurrentState.ID <= CombatController.CombatStates.Intro) {
				pos = (PlayerController.Instance.CombatPosition + GameController.Instance.Combat.EnemyPos) / 2 + Vector3.up * 64;
			}
			else {
				pos = GameController.Instance.Combat.PlayerPos;
			}
		}
		else {
			pos = PlayerController.Instance.Physics.PhysObject.RealPosition;
		}
		pos = new Vector3(Mathf.Clamp(pos.x, mapOrigin.x + camWidth / 2.0f, mapEnd.x - camWidth / 2.0f),
					Mathf.Clamp(pos.y, mapOrigin.y + camHeight / 2.0f, mapEnd.y - camHeight / 2.0f));
		return pos;
	}

	/// <summary>
	/// Jumps straight to the target without smoothing and repositions the UI.
	/// </summary>
	public void FocusPlayer() {
		CurrentPos = GetTargetPos();

		transform.position = new Vector3(Mathf.Round(CurrentPos.x), Mathf.Round(CurrentPos.y), -200f);
		UIController.Instance.UpdatePosition();
	}

	public void FocusPosition(Vector3 position) {
		CurrentPos = position;
		transform.position = new Vector3(Mathf.Round(CurrentPos.x), Mathf.Round(CurrentPos.y), -200f);
		UIController.Instance.UpdatePosition();
	}

	/// <summary>
	/// Starts the first shake leg at once, toward a point at distance shakeStrength.
	/// </summary>
	public void StartShake(float shakeStrength, float shakeDuration) {
		this.shakeStrength = shakeStrength;
		shakeRemainingDuration = shakeDuration;
		this.shakeDuration = shakeDuration;
		this.isShaking = true;
		StartNewShakeTravel();
	}

	/// <summary>
	/// Restarts the current leg toward zero offset, so Update ends the shake once that point is
	/// reached.
	/// </summary>
	public void CancelShake() {
		currentShakeTarget = Vector2.zero;
		currentShakeTravelPercent = 0;
	}

	/// <summary>
	/// Turns the angle by 0.66 to 1.33 half-turns, so each target lies roughly across the circle
	/// from the previous one. Once the remaining time is used up, the target is zero, which makes
	/// Update stop the shake.
	/// </summary>
	protected void StartNewShakeTravel() {
		currentShakeAngle += RandomPool.Instance.Range(0.66f, 1.33f) * Mathf.PI;
		lastShakeTarget = currentShakeTarget;
		if (shakeRemainingDuration <= 0) {
			currentShakeTarget = Vector2.zero;
		}
		else {
			currentShakeTarget = new Vector2(Mathf.Sin(currentShakeAngle), Mathf.Cos(currentShakeAngle)) * shakeStrength;
		}
		currentShakeTravelPercent = 0;
	}

	/// <summary>
	/// Gives the screen position of UIOrigin as seen by finalCamera, cached and refreshed after
	/// resizes in Update.
	/// </summary>
	public Vector2 GetScreenSpaceRelativeOrigin() {
		return relativeOriginScreenSpace;
	}
}
