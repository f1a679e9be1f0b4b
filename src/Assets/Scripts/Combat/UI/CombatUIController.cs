/*
 * Gathers every combat UI panel behind one static Instance that forwards to UIController's
 * CombatUI, switches all panels on in Awake, and in StartCombat mirrors the menu and combo view to
 * the side opposite the combat direction.
 */
using UnityEngine;

/// <summary>
/// UI class for all the combat ui stuff (Menu, Result screen and Exp screen)
/// </summary>
public class CombatUIController : MonoBehaviour
{
	public CombatMenu Menu;

	public ResultScreen ResultScreen;

	public OnlineResultScreen OnlineResultScreen;

	public ExpScreen ExpScreen;

	public VictoryScreen VictoryScreen;

	public SkillTooltip Tooltip;

	public ComboView ComboView;

	public MonsterInfo MonsterInfo;

	public ActionTitle ActionTitle;

	public TurnTitle TurnTitle;

	public CombatItemMenu ItemMenu;

	public LevelSelectMenu LevelSelect;

	public ItemTooltip ItemTooltip;

	public ComboMessage ComboMessage;

	public StartCombatMenu StartMenu;

	public AllSelectionProxy AllSelectionProxy;

	public BackupMonsterList PlayerBackupMonsters;
	public BackupMonsterList EnemyBackupMonsters;

	public TurnTimer TurnTimer;


	/// <summary>
	/// Nothing is stored here, so this only works once UIController.Instance and its CombatUI are
	/// set.
	/// </summary>
	public static CombatUIController Instance
	{
		get
		{
			return UIController.Instance.CombatUI;
		}
	}


	/// <summary>
	/// Panels such as ComboView and ComboMessage record their origin position in Awake, which only
	/// runs on active objects; several of them then hide themselves again in their own Start.
	/// </summary>
	private void Awake() {
		// Required to activate our gui objects to register a possible click event handler
		this.Menu.gameObject.SetActive(true);
		this.ResultScreen.gameObject.SetActive(true);
		this.OnlineResultScreen.gameObject.SetActive(true);
		this.ExpScreen.gameObject.SetActive(true);
		this.VictoryScreen.gameObject.SetActive(true);
		this.Tooltip.gameObject.SetActive(true);
		this.ComboView.gameObject.SetActive(true);
		this.MonsterInfo.gameObject.SetActive(true);
		this.ActionTitle.gameObject.SetActive(true);
		this.TurnTitle.gameObject.SetActive(true);
		this.ItemMenu.gameObject.SetActive(true);
		this.ItemTooltip.gameObject.SetActive(true);
		this.ComboMessage.gameObject.SetActive(true);
		this.StartMenu.gameObject.SetActive(true);
		this.LevelSelect.gameObject.SetActive(true);
		this.PlayerBackupMonsters.gameObject.SetActive(true);
		this.EnemyBackupMonsters.gameObject.SetActive(true);
		this.TurnTimer.gameObject.SetActive(true);
	}

	public void StartCombat() {
		// Move UI to the correct side
		Vector3 pos;

		// Taking the absolute x first makes repeated calls idempotent: with x = 150 and Direction
		// 1 the menu lands at -150, and with Direction -1 it lands at 150.
		Menu.transform.localPosition =
			new Vector3(Mathf.Abs(Menu.transform.localPosition.x) * GameController.Instance.Combat.Direction * -1, Menu.transform.localPosition.y, Menu.transform.localPosition.z);

		pos = ComboView.transform.localPosition;
		// The combo view uses the same rule, so it ends up on the same side as the menu.
		pos.x = Mathf.Abs(pos.x) * -GameController.Instance.Combat.Direction;
		ComboView.transform.localPosition = pos;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
