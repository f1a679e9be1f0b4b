using UnityEngine.UI;

public class MSInputField : InputField
{
}
