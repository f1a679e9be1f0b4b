public enum EInputType
{
	Confirm,
	Cancel,
	Jump,
	Interact,
	Menu,
	Up,
	Down,
	Left,
	Right,
	RightMonster,
	LeftMonster,
	BuffInfo,
	Map,
	ToggleDirectKeyboardInput
}
