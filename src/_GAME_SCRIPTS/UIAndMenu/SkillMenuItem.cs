/*
 * Menu list entry for a PassiveSkill: it shows the skill's icon and name, or hides both for null,
 * and its target position keeps its own height but takes the parent's horizontal position.
 */
using UnityEngine;
public class SkillMenuItem : MenuListItem
{
  public PassiveSkill Skill { get; protected set; }

  public void SetSkill(PassiveSkill skill)
  {
    this.Skill = skill;
    if (skill != null)
    {
      this.icon.SetSprite(skill.GetIcon());
      this.text.text = skill.GetName();
    }
    this.text.gameObject.SetActive(skill != null);
    this.icon.gameObject.SetActive(skill != null);
  }

  public override Vector3 GetTargetPosition()
  {
    Vector3 position = this.transform.position;
    position.x = this.transform.parent.transform.position.x;
    return position;
  }
}
