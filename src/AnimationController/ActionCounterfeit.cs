/*
 * Declares an action modifier with no fields or behaviour of its own.
 */
using UnityEngine;

public class ActionCounterfeit : ActionModifier
{

}
