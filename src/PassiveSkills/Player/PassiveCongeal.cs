/*
 * Declares a passive skill that overrides nothing, so all behaviour comes from PassiveSkill.
 */
using UnityEngine;
using o = UnityEngine;

public class PassiveCongeal : PassiveSkill {

}
