/*
 * Base for monster AI components, exposing a turn-start hook and an action-start query.
 */
using UnityEngine;

public abstract class AbstractMonsterAIManager : MonoBehaviour
{
	public abstract bool StartMonsterAction();
	public abstract void StartTurn();
}
