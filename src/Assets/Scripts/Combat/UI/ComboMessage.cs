using UnityEngine;

public class ComboMessage : MonoBehaviour
{
    public enum ComboType
    {
        Damage,
        Heal,
        Buffs,
        Shield,
        RemoveDebuff
    }

    /// <summary>
    /// The combo title
    /// </summary>
    public tk2dTextMesh Title;

    /// <summary>
    /// The combo info
    /// </summary>
    public tk2dTextMesh Info;

    /// <summary>
    /// The background
    /// </summary>
    public tk2dSlicedSprite Background;

    /// <summary>
    /// The original position of the element
    /// </summary>
    protected Vector3 originPos;

    /// <summary>
    /// The direction the element goes
    /// </summary>
    protected int direction;


    /// <summary>
    /// Show the message
    /// </summary>
    /// <param name="comboCount">The combo count</param>
    /// <param name="type">The combo type.</param>
    public void ShowMessage(int comboCount, ComboType type)
    {
        // Direction flips on the enemy turn, so the message mirrors to the other side.
        direction = CombatController.Instance.Direction;
        if (!CombatController.Instance.IsPlayerTurn)
        {
            direction *= -1;
        }

        gameObject.SetActive(true);

        Title.text = comboCount + " " + GameDefines.FormatTextAsInfo(GetTitleByType(comboCount, type)) + "!";
        // Each combo step adds 5%. A count of 4 shows +20%.
        Info.text = Utils.LOCA("Damage") + " + " + GameDefines.FormatTextAsInfo(comboCount * 5 + "%");

        if (direction == 1)
        {
            Title.anchor = Info.anchor = TextAnchor.MiddleLeft;
        }
        else
        {
            Title.anchor = Info.anchor = TextAnchor.MiddleRight;

        }
        // Update pos
        Title.transform.localPosition = Utils.VectorChangeX(Title.transform.localPosition, direction * -Mathf.Abs(Title.transform.localPosition.x));
        Info.transform.localPosition = Utils.VectorChangeX(Info.transform.localPosition, direction * -Mathf.Abs(Info.transform.localPosition.x));

        // Set inverted position
        originPos.x = Mathf.Abs(originPos.x) * -direction;
        Vector3 invertedPos = originPos;
        invertedPos.x += Background.dimensions.x * -direction;

        // Start tween to normal pos
        PositionTween.StartTween(this.gameObject, invertedPos, originPos, 0.1f, PositionTween.Type.Linear);

        // Start hide timeout
        Timer.StartTimer(this.gameObject, 3, Hide);
    }


    /// <summary>
    /// Hide the message
    /// </summary>
    public void Hide()
    {
        // Set inverted position
        Vector3 invertedPos = originPos;
        invertedPos.x += Background.dimensions.x * -direction;

        // Start tween to normal pos
        PositionTween.StartTween(this.gameObject, originPos, invertedPos, 0.1f, PositionTween.Type.Linear);
    }


    /// <summary>
    /// Gets the title by type.
    /// </summary>
    /// <returns>The by type.</returns>
    /// <param name="comboCount">The combo count</param>
    /// <param name="type">Type.</param>
    protected string GetTitleByType(int comboCount, ComboType type)
    {
        // Counts above 1 use the plural titles.
        if (comboCount > 1)
        {
            switch (type)
            {
                case ComboType.Damage:
                    return Utils.LOCA("Hits");
                case ComboType.Heal:
                    return Utils.LOCA("Heals");
                case ComboType.Buffs:
                    return Utils.LOCA("Buffs");
                case ComboType.Shield:
                    return Utils.LOCA("Shields");
                case ComboType.RemoveDebuff:
                    return Utils.LOCA("Debuffs removed");
            }
        }
        else
        {
            switch (type)
            {
                case ComboType.Damage:
                    return "Hit";
                case ComboType.Heal:
                    return "Heal";
                case ComboType.Buffs:
                    return "Buff";
                case ComboType.Shield:
                    return "Shield";
                case ComboType.RemoveDebuff:
                    return "Debuff removed";
            }
        }

        // Reached only for values outside the enum.
        return string.Empty;
    }


    /// <summary>
    /// Set original position
    /// </summary>
    private void Awake()
    {
        // Captured in Awake, before Start deactivates the object.
        originPos = transform.localPosition;
    }


    /// <summary>
    /// Disable at the beginning
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(false);
    }
} // end of ComboMessage
