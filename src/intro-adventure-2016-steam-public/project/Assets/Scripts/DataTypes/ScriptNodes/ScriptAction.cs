/*
 * Empty base class that groups action nodes; it adds nothing to ScriptNode.
 */
using UnityEngine;

[System.Serializable]
public abstract class ScriptAction : ScriptNode {
}
