/*
 * Shows a turn banner: the background fades to 85 % black and unfolds from scale (1.2, 2), and the
 * text fades in. Copies holds echo texts, where the first half are left copies and the second half
 * their right partners. Each pair starts (i + 1) × 8 units out to its side, slides to the centre
 * and shrinks from (1.2, 2) to normal size. Hide reverses this: the copies slide out and flatten,
 * the text flattens, and the background and text fade out. Hide leaves the object active; only
 * Start deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurnTitle : MonoBehaviour {
    public tk2dTextMesh TextName;
    public tk2dSlicedSprite Background;
    public List<tk2dTextMesh> Copies;
    protected bool isVisible;


    public void Show(string text) {
        gameObject.SetActive(true);
        isVisible = true;
        TextName.text = text;

        ColorTween.StartTween(Background.gameObject, GameDefines.BlackZeroA, GameDefines.BlackAlpha(0.85f),
            0.3f, ColorTween.Type.Linear);
        ScaleTween.StartTween(Background.gameObject, new Vector2(1.2f, 2f), Vector2.one,
            0.3f, ScaleTween.Type.Linear);
        ColorTween.StartTween(TextName.gameObject, GameDefines.GrayZeroA, GameDefines.Gray,
            0.4f, ColorTween.Type.Linear);
        // Tweening from one to one puts the text scale back to normal after Hide left it flattened
        // to y 0.
        ScaleTween.StartTween(TextName.gameObject, Vector2.one, Vector2.one,
            0.3f, ScaleTween.Type.Linear);

        // Copy i is paired with copy i + Count / 2. For example, 6 copies give the pairs (0,3),
        // (1,4) and (2,5) at offsets 8, 16 and 24. With an odd count, the last copy is never set.
        for (int i = 0; i < Copies.Count / 2; i++) {
            Copies[i].gameObject.SetActive(true);
            Copies[i + (Copies.Count / 2)].gameObject.SetActive(true);
            Copies[i].text = text;
            Copies[i + (Copies.Count / 2)].text = text;
            Copies[i].color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
            Copies[i + (Copies.Count / 2)].color = new Color(0.5f, 0.5f, 0.5f, 0.25f);
            ColorTween.StartTween(Copies[i].gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.3f,
                ColorTween.Type.Linear);
            ColorTween.StartTween(Copies[i + (Copies.Count / 2)].gameObject, GameDefines.GrayZeroA, GameDefines.Gray,
                0.3f, ColorTween.Type.Linear);

            // The left copy's z is used for both copies of the pair.
            float z = Copies[i].transform.localPosition.z;
            PositionTween.StartTween(Copies[i].gameObject, new Vector3(-(i + 1) * 8f, 0f, z), new Vector3(0f, 0f, z),
                0.3f, PositionTween.Type.Accelerated);
            PositionTween.StartTween(Copies[i + (Copies.Count / 2)].gameObject, new Vector3((i + 1) * 8f, 0f, z),
                new Vector3(0f, 0f, z), 0.3f, PositionTween.Type.Accelerated);
            ScaleTween.StartTween(Copies[i].gameObject, new Vector2(1.2f, 2f), Vector2.one, 0.3f,
                ScaleTween.Type.Accelerated);
            ScaleTween.StartTween(Copies[i + (Copies.Count / 2)].gameObject, new Vector2(1.2f, 2f), Vector2.one, 0.3f,
                ScaleTween.Type.Accelerated);
        }
    }

    public void Hide() {
        if (isVisible) {
            for (int i = 0; i < Copies.Count / 2; i++) {
                float z = Copies[i].transform.localPosition.z;
                PositionTween.StartTween(Copies[i].gameObject, new Vector3(0f, 0f, z), new Vector3(-(i + 1) * 8f, 0f, z),
                    0.2f, PositionTween.Type.Accelerated);
                PositionTween.StartTween(Copies[i + (Copies.Count / 2)].gameObject, new Vector3(0f, 0f, z),
                    new Vector3((i + 1) * 8f, 0f, z), 0.5f, PositionTween.Type.Accelerated);
                ScaleTween.StartTween(Copies[i].gameObject, Vector2.one, new Vector2(2f, 0f), 0.2f,
                    ScaleTween.Type.Accelerated);
                ScaleTween.StartTween(Copies[i + (Copies.Count / 2)].gameObject, Vector2.one, new Vector2(2f, 0f), 0.2f,
                    ScaleTween.Type.Accelerated);
            }

            ScaleTween.StartTween(TextName.gameObject, Vector2.one, new Vector2(1f, 0f),
                0.2f, ScaleTween.Type.Accelerated);
            ColorTween.StartTween(Background.gameObject, GameDefines.BlackAlpha(0.85f), GameDefines.BlackZeroA, 0.2f,
                ColorTween.Type.Linear);
            ColorTween.StartTween(TextName.gameObject, GameDefines.Gray, GameDefines.GrayZeroA,
                0.2f, ColorTween.Type.Linear);

            // Clearing the flag means further Hide calls do nothing until the next Show.
            isVisible = false;
        }
    }

    void Start() {
        gameObject.SetActive(false);
    }

    void Update() { }
}
