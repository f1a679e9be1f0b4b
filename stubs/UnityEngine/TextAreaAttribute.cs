// Stand-in for the Unity engine: TextArea, shows a string field as a multi-line box in the inspector (no effect here).
namespace UnityEngine
{
	public class TextAreaAttribute : PropertyAttribute
	{
		public readonly int minLines;
		public readonly int maxLines;

		public TextAreaAttribute() : this(3, 3) { }
		public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
	}
}
