/*
 * Modal text menu. Open fills the MenuList with the option strings, sizes the items, background
 * and header to the widest option, starts a cinematic and opens the list. Choosing an item passes
 * its index to the callback and closes the popup. Cancelling passes -1 and closes only when
 * allowCancel was set; otherwise the cancel is ignored. Instance reaches the popup through
 * UIController.
 */
using UnityEngine;

public class MultiChoicePopup : MonoBehaviour
{
    public delegate void ConfirmDelegate(int selectedOption);

    public MenuList MenuList;
    public tk2dSlicedSprite Background;
    public tk2dTiledSprite Header;

    public tk2dTextMesh Title;

    protected ConfirmDelegate confirmDelegate;
    protected bool allowCancel;

    public static MultiChoicePopup Instance
    {
        get { return UIController.Instance.MultiChoicePopup; }
    }

    public void Start()
    {
        gameObject.SetActive(false);

        // The handlers are wired once in Start, which also hides the popup until Open.
        MenuList.OnItemSelected = OnItemSelected;
        MenuList.OnSelectionCancelled = OnSelectionCancelled;
    }

    public void Open(bool allowCancel, ConfirmDelegate confirmDelegate, string title, int index, params string[] options)
    {
        this.allowCancel = allowCancel;
        this.confirmDelegate = confirmDelegate;
        Title.text = title;

        MenuList.Clear();

        // 74 is the minimum item width; a wider option widens every item.
        float maxWidth = 74f;
        foreach (string option in options)
        {
            MenuListItem itemView = MenuList.AddTextItem(option);
            itemView.SetDisabled(false);
            maxWidth = Mathf.Max(maxWidth, itemView.Text.GetEstimatedMeshBoundsForString(option).size.x);
        }

        for (int i = 0; i < MenuList.DisplayableItemCount; ++i)
        {
            // Only Lists[0] is resized. A widest option of 100 gives items of 106x16 and an
            // expanded size of 108x18.
            MenuList.Lists[0][i].Background.dimensions = new Vector2(maxWidth + 6f, 16f);
            MenuList.Lists[0][i].ExpandedItemSize = new Vector2(maxWidth + 8f, 18f);
        }

        gameObject.SetActive(true);
        GameController.Instance.GameState.StartCinematic(this, false);

        // The Background dimensions set on the next line replace whatever size this call leaves.
        Utils.AdjustSizeToMenu(MenuList, Background, Header);

        // Height is 32 plus 18 per shown item: 3 items give 86.
        Background.dimensions = new Vector2(maxWidth + 20f, 32f + MenuList.DisplayableItemCount * 18);

        // Moves the list down by 9, half the 18-unit item pitch, for each unused slot. With room
        // for 5 and 3 shown, that adds 18 on top of the base -10.
        MenuList.RootElement.transform.localPosition = new Vector3(0f, -10f, -0.1f) +
            Vector3.down * (MenuList.MaxItemsPerList - MenuList.DisplayableItemCount) * 9f;

        // Change the header to align with the top of the window
        Header.dimensions = new Vector2(Background.dimensions.x - 6, Header.dimensions.y);
        Header.transform.localPosition = Header.transform.localPosition.VectorChangeY(MenuList.DisplayableItemCount * 9 + 2);

        MenuList.Open();

        // Index 0 keeps the list's default selection; only a positive index is selected
        // explicitly.
        if (index > 0)
        {
            MenuList.SelectByIndex(index, false);
        }
    }

    public void Close()
    {
        GameController.Instance.GameState.EndCinematic(this);
        MenuList.Close(true, false);
    }

    protected void OnItemSelected(MenuListItem menuItem)
    {
        // A null callback is allowed; the popup still closes.
        if (confirmDelegate != null)
            confirmDelegate(MenuList.CurrentIndex);

        Close();
    }

    protected void OnSelectionCancelled()
    {
        if (allowCancel)
        {
            if (confirmDelegate != null)
                confirmDelegate(-1);
            Close();
        }
    }
}
