using UnityEngine;
public class SkillMenuItem : MenuListItem
{
  public PassiveSkill Skill { get; protected set; }

  public void SetSkill(PassiveSkill skill)
  {
    this.Skill = skill;
    if ((Object) skill != (Object) null)
    {
      this.icon.SetSprite(skill.GetIcon());
      this.text.text = skill.GetName();
    }
    ((Component) this.text).gameObject.SetActive((Object) skill != (Object) null);
    ((Component) this.icon).gameObject.SetActive((Object) skill != (Object) null);
  }

  public override Vector3 GetTargetPosition()
  {
    Vector3 position = this.transform.position;
    position.x = ((Component) this.transform.parent).transform.position.x;
    return position;
  }
}
