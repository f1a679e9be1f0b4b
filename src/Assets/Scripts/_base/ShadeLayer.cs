/*
 * Darkens the view behind a stack of shown objects. Show places the layer 0.1 further along z than
 * the newest object and fades it in when the stack was empty. Hide removes an object, moves the
 * layer behind the one now on top, and fades out when none remain. Start makes the layer fully
 * clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadeLayer : MonoBehaviour {

    public tk2dTiledSprite layer;
    public float transparency = .5f;

    protected List<GameObject> stack = new List<GameObject>();

    public void Show(GameObject target)
    {
        transform.position = transform.position.VectorChangeZ(target.transform.position.z + .1f);
        if (stack.Count == 0)
            ColorTween.StartTween(gameObject, new Color(0, 0, 0, 0), new Color(0, 0, 0, transparency), .1f, ColorTween.Type.Linear);
        stack.Add(target);
    }

    public void Hide(GameObject target)
    {
        stack.Remove(target);
        if (stack.Count > 0)
            transform.position = transform.position.VectorChangeZ(stack[stack.Count - 1].transform.position.z + .1f);
        else
            ColorTween.StartTween(gameObject, new Color(0, 0, 0, transparency), new Color(0, 0, 0, 0), .1f, ColorTween.Type.Linear);
    }

	void Start () {
        layer.color = new Color(0, 0, 0, 0);
    }
	
	void Update () {
	
	}
}
