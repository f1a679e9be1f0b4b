/*
 * Shows a combat action's full name in a title that scales in from zero height on Show and scales
 * back out on Hide.
 */
using UnityEngine;

public class ActionTitle : MonoBehaviour
{
    public tk2dTextMesh TextName;

    public void Show(BaseAction action)
    {
        TextName.text = action.GetFullName();
        ScaleTween.StartTween(gameObject, new Vector2(1, 0), Vector2.one, 0.1f, ScaleTween.Type.Linear);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        ScaleTween.StartTween(gameObject, Vector2.one, new Vector2(1, 0), 0.1f, ScaleTween.Type.Linear);
    }

    // Use this for initialization
    void Start()
    {
        // Starts hidden until Show activates it.
        gameObject.SetActive(false);
    }

    void Update()
    {

    }
}
