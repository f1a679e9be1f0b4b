public enum EMovementType
{
	Linear,
	Accelerated,
	Decelerated
}
