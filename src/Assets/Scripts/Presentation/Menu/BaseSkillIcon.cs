/*
 * Displays one skill's icon and offers it to a selection view, using the icon sprite as its bounds
 * and the transform position as the arrow target.
 */
using UnityEngine;

public class BaseSkillIcon : MonoBehaviour, ISelectionViewSelectable {
    public tk2dSprite Icon;
    public tk2dTiledSprite Outline;
    
    public BaseSkill Skill { get; protected set; }

    void Start() {
        Outline.gameObject.SetActive(false);
    }

    void Update() {
        // The outline colour is refreshed from GameDefines on every frame.
        Outline.color = GameDefines.GetLearnedSkillColor();
    }

    public void SetSkill(BaseSkill skill){
        Skill = skill;
        gameObject.SetActive(true);
        Icon.SetSprite(skill.GetIcon());
    }

    #region SelectionView
    public tk2dBaseSprite GetBoundingSprite(){
        return Icon;
    }

    public Vector3 GetTargetPosition(){
        return transform.position;
    }

    public virtual Vector3 GetArrowOffset(){
        return Vector3.zero;
    }
    #endregion
}
