/*
 * Runs the player character each frame. Update reads input from keys, or from the held mouse
 * position relative to the player, and passes it to PlayerPhysics in small substeps. It then picks
 * animations, spawns landing effects, checks overlapping colliders for interactables, transitions
 * and monsters that start combat, and opens menus. Awake sets the static Instance and caches
 * components, and Start creates the follower that Update, StartTransition, SaveGame and LoadGame
 * use. StartTransition and EndTransition bracket a scene change, during which forced movement
 * replaces input. SaveGame and LoadGame copy player fields and call inventory, monsters, teams,
 * minimap and physics in the same order.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it points at whichever controller woke most recently.
	/// </summary>
	public static PlayerController Instance { get; protected set; }

	[SerializeField]
	private LayerMask interactMask;

	public InventoryManager Inventory;

	public MinimapManager Minimap;

	public GameObject InteractHint;

	public ButtonView InteractButtonView;

	public tk2dTextMesh InteractButtonText;

	public GameObject BuffInfo;

	public PlayerPhysics Physics;

	public GameObject FollowerClass;

	public KeeperRank Rank;

	public GameObject LandingParticleEffect;

	public GameObject LandingHeavyParticleEffect;

	/// <summary>
	/// Compared against Collisions.velocityOld.y on landing, so it is negative: only landings
	/// faster downward than this spawn the light particle effect.
	/// </summary>
	public float MinVelocityForLandingEffects = -50f;

	/// <summary>
	/// Fall distance, measured down from StartFallingHeight, beyond which a landing counts as
	/// heavy.
	/// </summary>
	public float HeightTreshholdLanding = 200f;

	public float MinVelocityForLandingSFX = -100f;

	/// <summary>
	/// Value MovementDelayed receives after a heavy landing, blocking movement and jumps for that
	/// long.
	/// </summary>
	public float HitLandingDelay = 0.05f;

	/// <summary>
	/// Kept so that holding Left and Right together keeps the previous horizontal direction instead
	/// of cancelling it.
	/// </summary>
	private int lastHorizontalInput;

	private int lastVerticalInput;

	/// <summary>
	/// While above zero, key and mouse movement is ignored and jumps are masked out. It only counts
	/// down on frames where input is allowed.
	/// </summary>
	private float MovementDelayed;

	public float JumpBufferTime = 0.2f;

	/// <summary>
	/// Seconds left in the jump buffer. It drops by deltaTime every movement frame and may go
	/// negative, which counts as expired.
	/// </summary>
	private float JumpBuffered;

	/// <summary>
	/// Jump-held state captured in StartTransition and replayed as jumpHeld while movement is
	/// forced.
	/// </summary>
	private bool jumpDownBeforeTransition;

	/// <summary>
	/// Reset to zero on each grounded frame and grown by deltaTime otherwise; OldCollisionBelow
	/// reads it.
	/// </summary>
	private float timeSinceCollisionBelow;

	private EInputType currentButtonTooltip = EInputType.Interact;

	/// <summary>
	/// Set by SetInteractedWithMouse. For one Update it counts as an interact press and skips mouse
	/// steering, then it is cleared after the interaction scan.
	/// </summary>
	private bool bInteractedWithMouse;

	public MonsterManager Monsters { get; private set; }

	public MonsterTeamManager MonsterTeams { get; private set; }

	/// <summary>
	/// Either 1 or -1 in practice; SetDirection flips the sprite only for -1.
	/// </summary>
	public int Direction { get; protected set; }

	public PlayerStateManager StateController { get; private set; }

	public Vector3 CombatPosition { get; set; }

	public Vector3 PreCombatPosition { get; set; }

	public tk2dSprite Sprite { get; private set; }

	public tk2dSpriteAnimator Animator { get; private set; }

	public float RelativeTransitionPosition { get; set; }

	public EDirection TransitionDirection { get; set; }

	public bool IsChangingScenesAnimation { get; set; }

	public int ForceMovementDirection { get; set; }

	public bool IsForceMovement { get; set; }

	public Water CurrentWater { get; set; }

	public PlayerFollower Follower { get; protected set; }

	public int Gold { get; set; }

	public string PlayerName { get; set; }

	public LayerMask InteractMask
	{
		get
		{
			return interactMask;
		}
	}

	public bool HitDamageArea { get; set; }

	public GameObject RegisteredPlayerRespawner { get; set; }

	public int RegisteredPlayerRespawnerId { get; set; }

	public int CurrentSpawnLevel { get; set; }

	public int CurrentSpawnExp { get; set; }

	public ECharacterVisuals CharacterVisuals { get; set; }

	public int EncounterWithoutTanuki { get; set; }

	/// <summary>
	/// Goes through the physics object's RealPosition, not the transform.
	/// </summary>
	public Vector3 PlayerPosition
	{
		get
		{
			return Physics.PhysObject.RealPosition;
		}
		set
		{
			Physics.PhysObject.SetPosition(value);
		}
	}

	public bool GhostForm { get; set; }

	public float StartFallingHeight { get; set; }

	public bool WasGroundedBeforeTransition { get; set; }

	/// <summary>
	/// Stays true for 0.1 seconds after the last grounded frame. So a landing is only detected
	/// after at least that long in the air.
	/// </summary>
	public bool OldCollisionBelow
	{
		get
		{
			return timeSinceCollisionBelow < 0.1f;
		}
	}

	/// <summary>
	/// Every visual other than Male, including None, reports Female.
	/// </summary>
	public EGender Gender
	{
		get
		{
			if (CharacterVisuals != ECharacterVisuals.Male)
			{
				return EGender.Female;
			}
			return EGender.Male;
		}
	}

	/// <summary>
	/// Levels up as many times as the experience covers, carrying the remainder by recursion with
	/// each new level's requirement. Example: needed 100, current 90, exp 25. Then overflow = 25 -
	/// (100 - 90) = 15 and exp becomes 10, so current reaches 100. The level rises, current resets
	/// to 0, and 15 is added against the next level's need. Exactly filling the bar levels up
	/// without recursing.
	/// </summary>
	public void AddSpawnExp(int exp)
	{
		int neededExp = Monster.CalculateNeededExperience(CurrentSpawnLevel);
		int overflowExp = 0;
		if (CurrentSpawnExp + exp > neededExp)
		{
			overflowExp = exp - (neededExp - CurrentSpawnExp);
			exp = neededExp - CurrentSpawnExp;
		}
		CurrentSpawnExp += exp;
		if (CurrentSpawnExp == neededExp)
		{
			CurrentSpawnLevel++;
			CurrentSpawnExp = 0;
		}
		if (overflowExp > 0)
		{
			AddSpawnExp(overflowExp);
		}
	}

	private void Awake()
	{
		Instance = this;
		Sprite = GetComponent<tk2dSprite>();
		Animator = GetComponent<tk2dSpriteAnimator>();
		// Subscribing here lets the "order" clip fall back to "combatIdle" when it finishes.
		Animator.AnimationCompleted += OnAnimationCompleted;
		Monsters = GetComponent<MonsterManager>();
		MonsterTeams = GetComponent<MonsterTeamManager>();
		StateController = GetComponent<PlayerStateManager>();
		PlayerName = "Hero";
	}

	/// <summary>
	/// Runs after Awake, so Sprite is cached before SetDirection. DontDestroyOnLoad keeps the
	/// player across scene loads. The follower only exists from here on, so code using Follower
	/// needs Start to have run.
	/// </summary>
	private void Start()
	{
		SetDirection(1);
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		GameObject gameObject = UnityEngine.Object.Instantiate(FollowerClass);
		Follower = gameObject.GetComponent<PlayerFollower>();
		BuffInfo.SetActive(false);
	}

	/// <summary>
	/// Stores the transition offset, whether jump was held, and whether the player was grounded. It
	/// cancels the follower's explore action unless one is running whose ExploreAbility reports
	/// EndOnTransition as false.
	/// </summary>
	public void StartTransition(float relativeToTransition)
	{
		RelativeTransitionPosition = relativeToTransition;
		IsChangingScenesAnimation = true;
		jumpDownBeforeTransition = InputController.Instance.GetKey(EInputType.Jump);
		WasGroundedBeforeTransition = Physics.PhysObject.Collisions.below;
		CameraController.Instance.CancelShake();
		if (Follower.State != PlayerFollower.FollowerState.UsingExploreAction || Follower.Monster.ExploreAction.GetComponent<ExploreAbility>().EndOnTransition())
		{
			Follower.CancelExploreAction();
		}
	}

	/// <summary>
	/// Ends forced movement so the next frames take player input again.
	/// </summary>
	public void EndTransition()
	{
		IsChangingScenesAnimation = false;
		ForceMovementDirection = 0;
		IsForceMovement = false;
		jumpDownBeforeTransition = false;
	}

	private void StartCharacterVisualsChoice()
	{
		UIController.Instance.ChooseCharacter.Open(true);
		GameController.Instance.GameState.StartCinematic(UIController.Instance.ChooseCharacter);
	}

	/// <summary>
	/// Ends the cinematic that Update started for players without visuals. The popup then opens the
	/// character choice through its callback.
	/// </summary>
	private void ShowCharacterVisualsNotification()
	{
		GameStateManager.Instance.EndCinematic(this);
		PopupController.Instance.ShowMessage(Utils.LOCA("Notification"), Utils.LOCA("We added different protagonist visuals to the game. You are now able to choose one for this savegame."), StartCharacterVisualsChoice);
	}

	private void Update()
	{
		bool interactHintActive = false;
		string interactTitle = string.Empty;
		// Movement also runs in a cinematic when no menu is stacked and the player is not in a
		// damage area.
		bool cinematicWithoutMenu = GameStateManager.Instance.State.IsState(GameStateManager.GameStates.Cinematic) && MenuList.MenuStack.Count == 0 && !HitDamageArea;
		// A save with no visuals chosen: the player is lifted 3 units and a cinematic begins. That
		// stops InputAllowed from repeating this block, and the notification appears one second
		// later.
		if (InputAllowed() && CharacterVisuals == ECharacterVisuals.None)
		{
			Physics.SetPlayerPosition(Physics.PhysObject.RealPosition + Vector3.up * 3f);
			Timer.StartTimer(base.gameObject, 1f, ShowCharacterVisualsNotification);
			GameStateManager.Instance.StartCinematic(this);
			return;
		}
		if (InputAllowed() || IsForceMovement || cinematicWithoutMenu)
		{
			int horizontalInput = 0;
			int verticalInput = 0;
			// Buffer decays before this frame's press is read, so a fresh press always starts at
			// the full JumpBufferTime.
			JumpBuffered -= Time.deltaTime;
			bool jumpPressed = false;
			bool jumpHeld = false;
			timeSinceCollisionBelow += Time.deltaTime;
			if (InputAllowed())
			{
				InputController instance = InputController.Instance;
				if (MovementDelayed <= 0f)
				{
					// Holding the mouse steers toward the cursor once the offset passes 10 units
					// on an axis. Example: an offset of (-25, 4) gives horizontal -1 and vertical
					// 0.
					if (!bInteractedWithMouse && instance.GetLeftMouseButton())
					{
						Vector2 vector = CalculateMousePosRelativeToPlayer();
						if (Mathf.Abs(vector.x) > 10f)
						{
							horizontalInput = (int)Mathf.Sign(vector.x);
						}
						if (Mathf.Abs(vector.y) > 10f)
						{
							verticalInput = (int)Mathf.Sign(vector.y);
						}
					}
					else if (instance.GetKey(EInputType.Left) && instance.GetKey(EInputType.Right))
					{
						horizontalInput = lastHorizontalInput;
					}
					else if (instance.GetKey(EInputType.Left))
					{
						horizontalInput = -1;
					}
					else if (instance.GetKey(EInputType.Right))
					{
						horizontalInput = 1;
					}
					if (instance.GetKey(EInputType.Up) && instance.GetKey(EInputType.Down))
					{
						verticalInput = lastVerticalInput;
					}
					else if (instance.GetKey(EInputType.Down))
					{
						verticalInput = -1;
					}
					else if (instance.GetKey(EInputType.Up))
					{
						verticalInput = 1;
					}
				}
				else
				{
					MovementDelayed -= Time.deltaTime;
				}
				jumpPressed = instance.GetKeyDown(EInputType.Jump);
				jumpHeld = instance.GetKey(EInputType.Jump);
			}
			else
			{
				// Forced movement and menu-free cinematics use ForceMovementDirection with no
				// vertical input, and only the captured jump-held state.
				horizontalInput = ForceMovementDirection;
				jumpHeld = jumpDownBeforeTransition;
			}
			if (horizontalInput != 0 && horizontalInput != Direction)
			{
				Flip();
			}
			if (Physics.Collisions.below)
			{
				timeSinceCollisionBelow = 0f;
			}
			// A press fills the buffer. Holding jump while Physics.StartedJumpingTimer is zero
			// turns a live buffer into a press. Example: with JumpBufferTime 0.2, a press 0.15 s
			// before landing leaves about 0.05 s, so the jump fires on landing. Otherwise the
			// buffer is cleared so holding cannot retrigger it.
			if (jumpPressed)
			{
				JumpBuffered = JumpBufferTime;
			}
			else if (jumpHeld)
			{
				if (Physics.StartedJumpingTimer == 0f)
				{
					jumpPressed = JumpBuffered >= 0f;
				}
				else
				{
					JumpBuffered = 0f;
				}
			}
			jumpPressed &= MovementDelayed <= 0f;
			jumpHeld &= MovementDelayed <= 0f;
			// Splits the frame into physics steps of at most 1/50 s. Example: 0.05 s runs as 0.02,
			// 0.02 and 0.01. jumpPressed is cleared after the first step, so a press is applied
			// once.
			float remainingTime = Time.deltaTime;
			while (remainingTime > 0f)
			{
				float deltaTime = Math.Min(remainingTime, 1f / 50f);
				Physics.Move(deltaTime, horizontalInput, verticalInput, jumpPressed, jumpHeld);
				// A landing is a grounded, non-rising step after at least 0.1 s without ground
				// contact.
				if (Physics.Collisions.below && Physics.Velocity.y <= 0f && Physics.Collisions.below && !OldCollisionBelow)
				{
					// Heavy landing: plays "landing", delays movement, stops all velocity and
					// spawns the heavy effect below the sprite.
					if (PlayerPosition.y < StartFallingHeight - HeightTreshholdLanding)
					{
						PlayAnimation("landing");
						MovementDelayed = HitLandingDelay;
						UnityEngine.Object.Instantiate(LandingHeavyParticleEffect).transform.position = PlayerPosition + Vector3.down * (float)Mathf.RoundToInt(Sprite.GetUntrimmedBounds().size.x / 2f) + Vector3.back * 0.01f;
						Physics.Velocity = Vector3.zero;
					}
					else if (Physics.Collisions.velocityOld.y < MinVelocityForLandingEffects)
					{
						// Light landing effect, offset 0.01 toward negative z like the heavy one.
						UnityEngine.Object.Instantiate(LandingParticleEffect).transform.position = PlayerPosition + Vector3.down * (float)Mathf.RoundToInt(Sprite.GetUntrimmedBounds().size.y / 2f - 3f) + Vector3.back * 0.01f;
					}
					if (Physics.Collisions.velocityOld.y < MinVelocityForLandingSFX)
					{
						GameController.Instance.SFX.PlaySFX(GameController.Instance.SFX.SFXLanding);
					}
				}
				remainingTime -= deltaTime;
				jumpPressed = false;
			}
			lastHorizontalInput = horizontalInput;
			lastVerticalInput = verticalInput;
			// While "landing" plays, walk and idle are not started, so the landing clip is not cut
			// short.
			if (Physics.Collisions.below)
			{
				if (!Animator.IsPlaying("landing"))
				{
					if (horizontalInput != 0)
					{
						PlayAnimation("walk");
					}
					else
					{
						PlayAnimation("idle");
					}
				}
			}
			else if (currentButtonTooltip == EInputType.Jump)
			{
				SetButtonTooltip(EInputType.Interact);
			}
			// Falling starts only once, because IsFalling then returns true. The height recorded
			// here is what the heavy-landing check measures against.
			if (Animator.CurrentClip != null && !Physics.Collisions.below && !OldCollisionBelow && Physics.Velocity.y < 0f && !IsFalling() && !Physics.IsLifted)
			{
				PlayAnimation("falling");
				StartFallingHeight = PlayerPosition.y;
			}
		}
		if ((InputAllowed() || cinematicWithoutMenu || IsForceMovement) && (!GameStateManager.Instance.IsCombat() && Animator.CurrentClip != null))
		{
			// Outside combat, the follower gets a trail of the player's foot position and grounded
			// state.
			Follower.RecordFrame(PlayerPosition + Vector3.down * Sprite.GetUntrimmedBounds().size.y / 2f, Physics.Collisions.below);
		}
		if (InputAllowed())
		{
			// The first pass only detects a transition. The second pass handles interactables, and
			// it lets touched monsters start combat only when there is no transition and the
			// player is not in ghost form.
			Collider2D[] array = PlayerCollisionCheck();
			bool touchesTransition = false;
			bool interactPressed = bInteractedWithMouse || InputController.Instance.GetKeyDown(EInputType.Interact);
			Collider2D[] array2 = array;
			foreach (Collider2D collider2D in array2)
			{
				if (collider2D != null && collider2D.gameObject.GetComponent<Transition>() != null)
				{
					touchesTransition = true;
				}
			}
			array2 = array;
			foreach (Collider2D contactCollider in array2)
			{
				if (!(contactCollider != null))
				{
					continue;
				}
				Interactable interactable = contactCollider.gameObject.GetComponent<Interactable>();
				if (interactable != null)
				{
					interactable.PlayerContact();
					if (interactable.CanInteract())
					{
						interactHintActive = true;
						interactTitle = interactable.GetInteractTitle();
						if (interactPressed)
						{
							PlayAnimation("idle");
							interactable.Interact();
							ScriptOwner scriptOwner = interactable.GetComponent<ScriptOwner>();
							// A consumed press is withheld from later colliders and from the
							// follower action. Otherwise they can use the same press.
							if (interactable.ConsumesInteraction() || (scriptOwner != null && scriptOwner.CanInteract()))
							{
								interactPressed = false;
							}
						}
					}
				}
				if (!touchesTransition && !GhostForm)
				{
					Monster touchedMonster = contactCollider.gameObject.GetComponent<Monster>();
					if (!(touchedMonster == null) && !(touchedMonster.Encounter == null) && touchedMonster.Encounter.IsNormalEncounter)
					{
						touchedMonster.Encounter.StartCombat(true, touchedMonster);
					}
				}
			}
			// InputAllowed is checked again because Interact or StartCombat may have changed the
			// game state. Transitions are re-enabled only once none is touched.
			if (!touchesTransition && InputAllowed())
			{
				ResetTransitions();
				// An interact press left unused goes to the follower, first as an attack action,
				// otherwise to a running explore ability.
				if (interactPressed)
				{
					if (Follower.CanUseAction())
					{
						Follower.StartAttackAction();
					}
					else if (Follower.State == PlayerFollower.FollowerState.UsingExploreAction)
					{
						Follower.Monster.ExploreAction.GetComponent<ExploreAbility>().PressInteract();
					}
				}
			}
			bInteractedWithMouse = false;
		}
		if (InputAllowed())
		{
			// Menu, Map and monster selection are exclusive within a frame, checked in that order.
			// The selector needs Follower.NextMonster to be null.
			if (InputController.Instance.GetKeyDown(EInputType.Menu))
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
				UIController.Instance.IngameMenu.OpenMenu();
				if (currentButtonTooltip == EInputType.Menu)
				{
					SetButtonTooltip(EInputType.Interact);
				}
			}
			else if (InputController.Instance.GetKeyDown(EInputType.Map))
			{
				SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
				UIController.Instance.IngameMenu.Map.Open(MapMenu.EOpenType.Standalone);
				UIController.Instance.Minimap.Hide(true);
			}
			else if (Follower.NextMonster == null)
			{
				if (InputController.Instance.GetKeyDown(EInputType.RightMonster) || InputController.Instance.GetKeyDown(EInputType.LeftMonster))
				{
					SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
					UIController.Instance.IngameMenu.MonsterSelector.Open(MonsterSelector.MonsterSelectType.SelectFollower);
				}
			}
		}
		if (InputAllowed())
		{
			Physics.PhysObject.HandleOutsideScreen();
		}
		// Other tooltip types keep the hint that SetButtonTooltip showed.
		if (currentButtonTooltip == EInputType.Interact)
		{
			SetInteractHintActive(interactHintActive, interactTitle);
		}
	}

	/// <summary>
	/// Also true when riding while the follower plays "startFalling" or "falling". This keeps the
	/// falling branch in Update from restarting under a mount.
	/// </summary>
	public bool IsFalling()
	{
		if (Animator.CurrentClip == null)
		{
			return false;
		}
		bool isPlayerFalling = Animator.CurrentClip.name == "falling";
		bool isFollowerFalling = Follower.Animator.CurrentClip.name == "startFalling" || Follower.Animator.CurrentClip.name == "falling";
		return isPlayerFalling || (Physics.IsRiding && isFollowerFalling);
	}

	/// <summary>
	/// Overlap box built from this object's BoxCollider2D offset and size at the physics position,
	/// unrotated and filtered by interactMask.
	/// </summary>
	public Collider2D[] PlayerCollisionCheck()
	{
		BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
		return global::UnityEngine.Physics2D.OverlapBoxAll(PlayerPosition + new Vector3(boxCollider.offset.x, boxCollider.offset.y), boxCollider.size, 0f, interactMask);
	}

	private void ResetTransitions()
	{
		foreach (Transition transition in GameController.Instance.Transitions)
		{
			transition.Disabled = false;
		}
	}

	/// <summary>
	/// Only the Exploring state allows input; cinematics, combat and menus do not.
	/// </summary>
	private bool InputAllowed()
	{
		GameStateManager state = GameController.Instance.GameState;
		return state.State.IsState(GameStateManager.GameStates.Exploring);
	}

	private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "order")
		{
			PlayAnimation("combatIdle");
		}
	}

	/// <summary>
	/// Visuals are reapplied on each call. Swimming overrides every request. When riding, "idle"
	/// maps to a ride clip and every other request to a rideMove clip. Idle, walk and jump are
	/// forwarded to the follower, and falling is forwarded as "startFalling".
	/// </summary>
	public void PlayAnimation(string animation)
	{
		Utils.SetCharacterVisuals(Animator, CharacterVisuals);
		if (Physics.IsSwimming)
		{
			Animator.Play("swim");
			return;
		}
		if (Physics.IsRiding)
		{
			if (animation == "idle" || animation == "walk" || animation == "jump" || animation == "falling")
			{
				if (animation == "falling")
				{
					Follower.PlayAnimation("startFalling");
				}
				else
				{
					Follower.PlayAnimation(animation);
				}
			}
			bool alternativeRideAnimation = Follower.Monster.ExploreAction.GetComponent<MountAbility>().AlternativeRideAnimation;
			if (animation == "idle")
			{
				Animator.Play(alternativeRideAnimation ? "ride2" : "ride");
			}
			else
			{
				Animator.Play(alternativeRideAnimation ? "rideMove2" : "rideMove");
			}
		}
		else
		{
			Animator.Play(animation);
		}
	}

	public void Flip()
	{
		SetDirection(-Direction);
	}

	/// <summary>
	/// Any value other than -1 leaves the sprite unflipped.
	/// </summary>
	public void SetDirection(int direction)
	{
		Direction = direction;
		Sprite.FlipX = Direction == -1;
	}

	/// <summary>
	/// Matches by ID across active, inactive and farm monsters, and the monsters inside inventory
	/// eggs.
	/// </summary>
	public bool HasCatchedMonster(Monster monster)
	{
		foreach (Monster activeMonster in Monsters.Active)
		{
			if (activeMonster.ID == monster.ID)
			{
				return true;
			}
		}
		foreach (Monster inactiveMonster in Monsters.Inactive)
		{
			if (inactiveMonster.ID == monster.ID)
			{
				return true;
			}
		}
		foreach (Monster farmMonster in Monsters.FarmMonsters)
		{
			if (farmMonster.ID == monster.ID)
			{
				return true;
			}
		}
		foreach (InventoryItem egg in Inventory.Eggs)
		{
			if (egg.Egg.Monster.GetComponent<Monster>().ID == monster.ID)
			{
				return true;
			}
		}
		return false;
	}

	public void PlayOrderAnimation()
	{
		PlayAnimation("order");
	}

	public void EndOrderAnimation()
	{
		PlayAnimation("combatIdle");
	}

	/// <summary>
	/// If a RopeBridge collider lies within 30 units, the one whose transform is nearest, under
	/// 100, sets the saved height to its OriginalPosition.y plus 3. Only height changes; x and z
	/// keep the player's current position.
	/// </summary>
	public void SaveGame(SaveGameData saveGameData)
	{
		Vector3 position = PlayerPosition;
		Collider2D[] array = global::UnityEngine.Physics2D.OverlapCircleAll(PlayerPosition, 30f, Instance.InteractMask);
		RopeBridge ropeBridge = null;
		float closestDistance = 100f;
		Collider2D[] array2 = array;
		foreach (Collider2D collider2D in array2)
		{
			RopeBridge nearbyBridge = collider2D.gameObject.GetComponent<RopeBridge>();
			if (!(nearbyBridge != null))
			{
				continue;
			}
			float bridgeDistance = Vector3.Distance(PlayerPosition, nearbyBridge.transform.position);
			if (bridgeDistance < closestDistance)
			{
				ropeBridge = nearbyBridge;
				closestDistance = bridgeDistance;
			}
		}
		if (ropeBridge != null)
		{
			position = Utils.VectorChangeY(PlayerPosition, ropeBridge.OriginalPosition.y + 3f);
		}
		saveGameData.Position = position;
		saveGameData.Direction = Direction;
		saveGameData.Gold = Gold;
		saveGameData.PlayerName = PlayerName;
		saveGameData.CurrentSpawnLevel = CurrentSpawnLevel;
		saveGameData.CurrentSpawnExp = CurrentSpawnExp;
		saveGameData.CharacterVisuals = (int)CharacterVisuals;
		saveGameData.UsedFlyingAction = Follower.UsedActionInAir;
		// Saved as -1 when no respawner is registered.
		saveGameData.PlayerRespawnerId = ((!(RegisteredPlayerRespawner == null)) ? RegisteredPlayerRespawner.GetComponent<PlayerRespawner>().ID : (-1));
		Inventory.SaveGame(saveGameData);
		Monsters.SaveGame(saveGameData);
		MonsterTeams.SaveGame(saveGameData);
		Minimap.SaveGame(saveGameData);
		Physics.SaveGame(saveGameData);
	}

	public void LoadGame(SaveGameData saveGameData)
	{
		Physics.SetPlayerPosition(saveGameData.Position);
		Gold = saveGameData.Gold;
		PlayerName = saveGameData.PlayerName;
		CharacterVisuals = (ECharacterVisuals)saveGameData.CharacterVisuals;
		Follower.UsedActionInAir = saveGameData.UsedFlyingAction;
		// Saves at or before the version checked here get no respawner id (-1).
		if (SaveGameManager.Instance.IsVersionOrOlder(saveGameData, 0, 10, 1, 3))
		{
			RegisteredPlayerRespawnerId = -1;
		}
		else
		{
			RegisteredPlayerRespawnerId = saveGameData.PlayerRespawnerId;
		}
		Inventory.LoadGame(saveGameData);
		Monsters.LoadGame(saveGameData);
		MonsterTeams.LoadGame(saveGameData);
		Minimap.LoadGame(saveGameData);
		Physics.LoadGame(saveGameData);
		// Must come after Monsters.LoadGame, since it reads the loaded familiar.
		Follower.GetComponent<NPC>().NameOverride = Monsters.Familiar.GetName();
		SetDirection(saveGameData.Direction);
		// A stored level of zero keeps the current spawn level and experience unchanged.
		if (saveGameData.CurrentSpawnLevel != 0)
		{
			CurrentSpawnLevel = saveGameData.CurrentSpawnLevel;
			CurrentSpawnExp = saveGameData.CurrentSpawnExp;
		}
	}

	public string GetFamiliarName()
	{
		if (Monsters.Familiar == null)
		{
			return string.Empty;
		}
		return Monsters.Familiar.GetName();
	}

	/// <summary>
	/// Any type other than Jump or Menu is labelled Interact. Non-Interact hints are shown at once,
	/// while an Interact hint is hidden here until Update finds something to interact with.
	/// </summary>
	public void SetButtonTooltip(EInputType inputType)
	{
		string title = Utils.LOCA("Interact");
		if (inputType == EInputType.Jump)
		{
			title = Utils.LOCA("Jump");
		}
		else if (inputType == EInputType.Menu)
		{
			title = Utils.LOCA("Menu");
		}
		InteractButtonView.SetKeyType(inputType);
		currentButtonTooltip = inputType;
		SetInteractHintActive(inputType != EInputType.Interact, title);
	}

	private void SetInteractHintActive(bool active, string title)
	{
		if (active)
		{
			// The label is placed just right of the button: x = round(buttonX + width / 2 + 3).
			// Example: buttonX 10 and width 16 give 21.
			InteractButtonText.transform.localPosition = Utils.VectorChangeX(InteractButtonText.transform.localPosition, Mathf.RoundToInt(InteractButtonView.transform.localPosition.x + InteractButtonView.GetSize().x / 2f + 3f));
		}
		InteractButtonText.text = title;
		InteractHint.SetActive(active);
	}

	/// <summary>
	/// Resets player state between games. Monsters, teams, inventory, follower and minimap are
	/// cleared, and movement flags, spawn progress and sprite tint are reset.
	/// </summary>
	public void Clear()
	{
		Monsters.Clear();
		MonsterTeams.Clear();
		Inventory.Clear();
		Follower.Clear();
		Follower.SetVisible(false);
		Minimap.Clear();
		PlayAnimation("idle");
		SetDirection(1);
		currentButtonTooltip = EInputType.Interact;
		Physics.IsLifted = false;
		Physics.IsSwimming = false;
		Physics.IsRiding = false;
		GhostForm = false;
		CurrentSpawnLevel = 0;
		CurrentSpawnExp = 0;
		Physics.StreamVelocity = Vector2.zero;
		Sprite.color = GameDefines.Gray;
		RegisteredPlayerRespawnerId = -1;
	}

	public void SetInteractedWithMouse()
	{
		// Ignored outside exploring, so clicks in menus or cinematics do not queue an interaction.
		if (InputAllowed())
		{
			bInteractedWithMouse = true;
		}
	}

	/// <summary>
	/// Mouse offset from the player: the relative mouse position minus fixed 240/135 and minus the
	/// player's offset from the camera. Example: mouse (250, 140) with the player 5 units right of
	/// the camera gives (5, 5).
	/// </summary>
	private Vector2 CalculateMousePosRelativeToPlayer()
	{
		Vector3 position = base.transform.position;
		Vector3 cameraPosition = CameraController.Instance.transform.position;
		Vector2 vector = Utils.CalculateRelativeMousePos();
		vector.x -= 240f + (position.x - cameraPosition.x);
		vector.y -= 135f + (position.y - cameraPosition.y);
		return vector;
	}

	public bool IsInWater()
	{
		// Being near water is not enough; the water must report the player as fully inside.
		return CurrentWater != null && CurrentWater.IsPlayerFullInWater();
	}
}
