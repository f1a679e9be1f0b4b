/*
 * Truncates a tk2d text mesh wider than LengthPixels. It removes characters until the text fits
 * within LengthPixels minus 8, then appends two dots. Storing the shortened text stops it being
 * processed again.
 */
using UnityEngine;

public class TextLengthLimiter : MonoBehaviour {

    public int LengthPixels = 100;
    protected string lastCheckedString;
	
	void Update () {
        var text = GetComponent<tk2dTextMesh>();
        if (text != null && lastCheckedString != text.text)
        {
            string str = text.text;
            var bounds = text.GetEstimatedMeshBoundsForString(str);

            if (bounds.size.x > LengthPixels)
            {
                while (bounds.size.x > (LengthPixels - 8))  // -8 for ".."
                {
                    str = str.Substring(0, str.Length - 1);
                    bounds = text.GetEstimatedMeshBoundsForString(str);
                }
                text.text = str + "..";
            }

            lastCheckedString = text.text;
        }
	}
}
