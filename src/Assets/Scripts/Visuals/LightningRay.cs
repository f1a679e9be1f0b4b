/*
 * Builds a lightning bolt from start to end out of sprite segments, each fading in, staying and
 * fading out. Update destroys the whole object once those three times have passed. Init walks from
 * start toward end in steps of random length with random jitter and lifts each joint along a
 * parabolic arc. CreatePart stretches and rotates one randomly chosen sprite between consecutive
 * joints.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningRay : MonoBehaviour {
    public float FadeInTime = 0.05f;
    public float FadeOutTime = 0.2f;
    public float StayTime;
    public FloatRange LengthRange = new FloatRange(15, 25);
    public float RandomRange = 8f;

    public List<string> LightningParts;
    public tk2dSpriteCollectionData SpriteCollection;

    protected float timer;

    public void Init(Vector3 start, Vector3 end, float arc)
    {
        var origin = start;
        var startLeft = start;
        var initLength = (start - end).magnitude;
        var lengthLeft = initLength;
        // Segments are added while more than 25 units remain; the final stretch goes straight to
        // end.
        while (lengthLeft > 25)
        {
            var direction = (end - origin).normalized;
            var newPart = origin + direction * LengthRange.Random() + new Vector3(RandomPool.Instance.Range(-RandomRange, RandomRange), RandomPool.Instance.Range(-RandomRange, RandomRange));
            var lengthProgress = 1f - lengthLeft / initLength;
            // Lift is arc*(1-(2p-1)^2), which is 0 at p=0 and p=1 and the full arc at p=0.5. For
            // example, arc 20 at p=0.25 lifts by 15.
            var heightFactor = arc * (1f - Mathf.Pow(lengthProgress * 2 - 1, 2f));
            var peak = newPart + Vector3.up * heightFactor;
            
            CreatePart(startLeft, peak);
            // The next step starts from the unlifted point, so the arc lift does not add up across
            // joints.
            origin = newPart;
            startLeft = peak;
            
            lengthLeft = (end - origin).magnitude;
        }

        CreatePart(startLeft, end);
    }

    void CreatePart(Vector3 start, Vector3 end)
    {
        var part = new GameObject();
        var sprite = part.AddComponent<tk2dSprite>();
        part.transform.SetParent(transform, false);
        sprite.SetSprite(SpriteCollection, LightningParts[RandomPool.Instance.Range(0, LightningParts.Count)]);
        sprite.transform.localPosition = (start + end) / 2;
        // Matching z makes the segment length below use only the XY difference.
        start.z = end.z;
        sprite.transform.rotation = Quaternion.Euler(0, 0, Vector2.SignedAngle(Vector2.right, (Vector2)(end - start)));
        // X scale stretches the sprite to the segment length rounded up: a 30.2-unit gap with a
        // 16-wide sprite gives a scale of 31/16.
        sprite.transform.localScale = new Vector3(Mathf.Ceil((start - end).magnitude) / sprite.GetUntrimmedBounds().size.x, 1, 1);
        var color = new Color(0.5f, RandomPool.Instance.Range(0.45f, 0.5f), RandomPool.Instance.Range(0.5f, 0.4f));
        ColorTween.StartTween(part, Utils.ColorChangeAlpha(color, 0), color, FadeInTime, ColorTween.Type.Linear, 0);
        // The fade-out is queued with StayTime as its delay; Update's lifetime sums the same three
        // times.
        ColorTween.QueueTween(part, color, Utils.ColorChangeAlpha(color, 0), FadeOutTime, ColorTween.Type.Linear, StayTime);
        
    }

    private void Update()
    {
        timer += Time.deltaTime;
        if (timer > FadeInTime + FadeOutTime + StayTime)
        {
            Destroy(gameObject);
        }
    }
}
