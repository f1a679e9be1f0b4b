/*
 * Shows a prompt with one or two key buttons and localized text chosen by the popup type, and
 * holds a cinematic for as long as it is open. Open stores the callback, shows the object, starts
 * the opening animation and lays out the buttons. Update then waits for the continue input and
 * calls Close, which ends the cinematic and invokes the stored callback. Awake records Button1's
 * starting position so that each layout is derived from that same spot.
 */
using UnityEngine;

public class ButtonPopup : MonoBehaviour
{
    public enum PopupType
    {
        MonsterAbility,
        SwitchMonsters
    }

    public UIOpeningAnim OpeningAnim;
    public ButtonView Button1;
    public ButtonView Button2;
    public tk2dTextMesh Description;

    public delegate void ConfirmDelegate();

    protected PopupType currentPopupType;
    protected bool isOpen = false;
    protected ConfirmDelegate confirmDelegate;

    protected Vector3 originalButtonPos;

    void Awake()
    {
        originalButtonPos = Button1.transform.localPosition;
    }

    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Open(PopupType popupType, ConfirmDelegate confirmDelegate)
    {
        // Close invokes this delegate without checking it, so Open must be given one.
        this.confirmDelegate = confirmDelegate;
        isOpen = true;
        gameObject.SetActive(true);
        OpeningAnim.Open();

        currentPopupType = popupType;
        switch (popupType)
        {
            case PopupType.MonsterAbility:
                Button1.SetKeyType(EInputType.Interact);
                SetButtonCountVisible(1);
                Description.text = Utils.LOCA("Use monster ability", ELoca.UI);
                break;
            case PopupType.SwitchMonsters:
                Button1.SetKeyType(EInputType.LeftMonster);
                Button2.SetKeyType(EInputType.RightMonster);
                SetButtonCountVisible(2);
                Description.text = Utils.LOCA("Change following monster", ELoca.UI);
                break;
            default:
                break;
        }

        // This popup is passed as the cinematic owner, and Close ends the cinematic with the same
        // object, so the two calls must stay paired.
        GameController.Instance.GameState.StartCinematic(this, false);
    }

    protected void SetButtonCountVisible(int count)
    {
        Button2.gameObject.SetActive(count >= 2);

        if (count == 1)
        {
            Button1.transform.localPosition = originalButtonPos;
        }
        else
        {
            // With two buttons they sit 30 units either side of Button1's original spot: an
            // original x of 0 gives -30 and +30.
            Button1.transform.localPosition = originalButtonPos + Vector3.left * 30f;
            Button2.transform.localPosition = originalButtonPos + Vector3.right * 30f;
        }
    }

    public void Close()
    {
        isOpen = false;
        OpeningAnim.Close();
        GameController.Instance.GameState.EndCinematic(this);
        // The callback runs last, after the cinematic has been ended.
        confirmDelegate.Invoke();
    }

    // Update is called once per frame
    void Update()
    {
        // Close clears isOpen, so later continue presses do nothing until the next Open.
        if (isOpen && InputController.Instance.GetContinueDown())
        {
            Close();
        }
    }
}
