/*
 * Shows a caption and a list of strings as a popup. It reports the picked entry to OptionsMenu as
 * a flat index across the list's pages, or -1 when cancelled, and closes in both cases.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionPopup : MonoBehaviour
{
	public MenuList MenuList;

	public tk2dTiledSprite Header;

	public tk2dTextMesh HeaderText;

	public tk2dSlicedSprite Background;

	public bool IsOpen { get; protected set; }

	private void Start()
	{
		base.gameObject.SetActive(false);
		this.MenuList.OnItemSelected += this.OnItemSelected;
		this.MenuList.OnSelectionCancelled += this.OnSelectionCancelled;
	}

	public void Open(List<string> options, string caption, int startIndex)
	{
		// A second Open while already open is ignored, along with its options.
		if (this.IsOpen)
		{
			return;
		}
		base.gameObject.SetActive(true);
		this.IsOpen = true;
		this.HeaderText.text = caption;
		this.MenuList.Clear();
		UIController.Instance.ShadeLayer.Show(base.gameObject);
		foreach (string current in options)
		{
			this.MenuList.AddTextItem(current, -1);
		}
		this.MenuList.Open(true, 0f);
		// Splits the flat start index into page and row: with MaxItemsPerList 5, index 7 selects
		// list 1, item 2.
		this.MenuList.SelectList(startIndex / this.MenuList.MaxItemsPerList, false, startIndex % this.MenuList.MaxItemsPerList);
		Utils.AdjustSizeToMenu(this.MenuList, this.Background, this.Header);
	}

	public void Close()
	{
		this.MenuList.Close(true, false);
		this.IsOpen = false;
		UIController.Instance.ShadeLayer.Hide(base.gameObject);
	}

	protected void OnItemSelected(MenuListItem menuItem)
	{
		this.Close();
		// Rebuilds the flat index the same way in reverse: list 1, item 2 with five per list gives
		// 7.
		UIController.Instance.OptionsMenu.OnOptionPopupSelected(this.MenuList.CurrentIndex + this.MenuList.CurrentListIndex * this.MenuList.MaxItemsPerList);
	}

	protected void OnSelectionCancelled()
	{
		this.Close();
		UIController.Instance.OptionsMenu.OnOptionPopupSelected(-1);
	}
}
