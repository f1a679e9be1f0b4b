/*
 * Offsets the object from its Awake position by a progress integer times per-axis multipliers.
 * Awake snaps it into place. When Animate is set, Update moves the offset toward the current value
 * at AnimSpeed units per second. UpdatePosition can be called at any time to snap again.
 */
using UnityEngine;

public class PositionByVariable : MonoBehaviour
{

	public string VariableName;
	public float XMultiplicator;
	public float YMultiplicator;
	public bool Animate;
	public float AnimSpeed = 0.5f;
	
	protected Vector3 basePosition;
	protected float currentOffset;
	
	void Awake()
	{
		if( GameController.Instance == null )
		{
			return;
		}

		// Recorded once, in world space. All later offsets are applied to it.
		basePosition = transform.position;
		UpdatePosition();
	}
	
	public void UpdatePosition()
	{
		int pos = ProgressManager.Instance.GetInt(VariableName);
		currentOffset = pos;
		transform.position = basePosition + new Vector3( XMultiplicator * pos, YMultiplicator * pos, 0);
	}
	
	// Update is called once per frame
	void Update()
	{
		if( GameController.Instance == null )
		{
			return;
		}

		if( Animate )
		{
			int pos = ProgressManager.Instance.GetInt(VariableName);
			if( currentOffset != pos )
			{
				float diff = (pos - currentOffset);
				// Example: offset 0, target 3, AnimSpeed 0.5 and a 0.1 s frame give a step of
				// 0.05. Min caps the step at the remaining difference, so the offset never
				// overshoots.
				currentOffset += Mathf.Sign(diff) * Mathf.Min( Time.deltaTime * AnimSpeed, Mathf.Abs(diff) );
				transform.position = basePosition + new Vector3(XMultiplicator * currentOffset, YMultiplicator * currentOffset, 0);
			}
		}
	}
}
