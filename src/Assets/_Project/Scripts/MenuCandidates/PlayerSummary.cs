/*
 * Fills a player card from PlayerController.Instance with the protagonist's idle sprite, name,
 * gold and keeper rank name; it refreshes only when UpdateData is called.
 */
using UnityEngine;

public class PlayerSummary : MonoBehaviour
{
    public tk2dSpriteAnimator Animator;
    public tk2dTextMesh Name;
    public tk2dTextMesh Rank;
    public tk2dTextMesh Gold;
    public GameObject Root;

    public void UpdateData()
    {
        Utils.UpdateProtagonistVisuals(Animator, PlayerController.Instance.CharacterVisuals);
        Animator.Play("idle");
        Gold.text = PlayerController.Instance.Gold + GameDefines.FormatTextAsGold("G");
        Name.text = PlayerController.Instance.PlayerName;
        // The label shows the name for the keeper rank that the player's Rank object currently
        // reports.
        Rank.text = Utils.LOCA("Rank", ELoca.UI) + ": " + (PlayerController.Instance.Rank.GetKeeperRankName(PlayerController.Instance.Rank.GetKeeperRank()));
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
