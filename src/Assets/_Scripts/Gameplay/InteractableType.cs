public enum InteractableType
{
}
