// Stand-in for the Unity engine: TextArea, shows a string field as a multi-line box in the inspector (no effect here).
namespace UnityEngine
{
	public class TextAreaAttribute : PropertyAttribute
	{
		public TextAreaAttribute() { }
		public TextAreaAttribute(int minLines, int maxLines) { }
	}
}
