namespace Host
{
	/// <summary>The words on the name menu's on-screen keyboard (content the scene file holds).</summary>
	public static class NameMenuKeys
	{
		public const string Characters = "abcdefghijklmnopqrstuvwxyz123456789.-_";

		public static void Label(NameMenu menu)
		{
			for (int i = 0; i < menu.CharacterKeys.Count; i++)
				menu.CharacterKeys[i].Text.text = Characters[i].ToString();
			menu.ZeroKey.Text.text = "0";
			menu.ShiftKey.Text.text = "Shift";
			menu.SpaceKey.Text.text = "Space";
			menu.BackspaceKey.Text.text = "Back";
			menu.ConfirmKey.Text.text = "Confirm";
			menu.CancelKey.Text.text = "Cancel";
		}
	}
}
