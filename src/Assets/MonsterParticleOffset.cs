/*
 * Moves a monster's particle effects so they follow its sprite animation frame by frame. Awake
 * records the starting local position of each top-level particle system. LateUpdate then looks up
 * each of the Monster's particle effects by name in OffsetData and places it at that recorded
 * position plus a per-frame offset. An effect with no matching entry, or a frame beyond the end of
 * the offset list, falls back to the recorded position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ParticleOffsetData
{
    public EMonsterAnimation Animation;
    public GameObject ParticleSystem;
    public List<Vector3> Offsets;
}

public class MonsterParticleOffset : MonoBehaviour
{
    public List<ParticleOffsetData> OffsetData;

    private void Awake()
    {
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
        {
            // Only systems whose parent is not itself a particle system are recorded, so nested
            // systems keep their place relative to that parent.
            if (particle.transform.parent.GetComponent<ParticleSystem>() == null)
            {
                OriginalParticleOffset offset;
                offset.particleName = particle.name;
                offset.Offset = particle.transform.localPosition;
                originalOffsets.Add(offset);
            }
        }
    }

    private void LateUpdate()
    {
        UpdateParticleOffset(GetComponent<Monster>().Animator, GetComponent<Monster>().ParticleEffects);
    }

    protected List<OriginalParticleOffset> originalOffsets = new List<OriginalParticleOffset>();

    protected struct OriginalParticleOffset
    {
        public string particleName;
        public Vector3 Offset;
    }

    public void UpdateParticleOffset(tk2dSpriteAnimator animator, List<ParticleSystem> particles)
    {
        foreach (ParticleSystem particle in particles)
        {
            bool found = false;
            foreach (ParticleOffsetData offsetData in OffsetData)
            {
                if (offsetData.ParticleSystem.name == particle.name)
                {
                    tk2dSpriteAnimationFrame frame = animator.CurrentClip.GetFrame(Mathf.Clamp(animator.CurrentFrame, 0, animator.CurrentClip.frames.Length - 1));
                    tk2dSpriteDefinition definition = frame.spriteCollection.spriteDefinitions[frame.spriteId];
                    // The offset index is the part of the sprite definition name after its first
                    // '/', so a definition named like attack/2 selects Offsets[2]. A name without
                    // '/' is parsed whole, because IndexOf then returns -1.
                    int offsetIndex = int.Parse(definition.name.Substring(definition.name.IndexOf('/') + 1));
                    if (offsetIndex < offsetData.Offsets.Count)
                    {
                        particle.transform.localPosition = GetOriginalOffset(particle) + offsetData.Offsets[offsetIndex];
                    } else
                    {
                        particle.transform.localPosition = GetOriginalOffset(particle);
                    }
                    found = true;
                }
                // Only the first OffsetData entry whose system name matches is used.
                if (found)
                {
                    break;
                }
            }

            if (!found)
            {
                particle.transform.localPosition = GetOriginalOffset(particle);
            }
        }
    }

    private Vector3 GetOriginalOffset(ParticleSystem particle)
    {
        // When Awake recorded nothing, this uses the current local position of the first child
        // system with the same name. A name found nowhere yields Vector3.zero.
        if (originalOffsets.Count == 0)
        {
            foreach (ParticleSystem originalParticle in GetComponentsInChildren<ParticleSystem>())
            {
                if (originalParticle.name == particle.name)
                {
                    return originalParticle.transform.localPosition;
                }
            }
        } else
        {
            foreach (OriginalParticleOffset offset in originalOffsets)
            {
                if (offset.particleName == particle.name)
                {
                    return offset.Offset;
                }
            }
        }

        return Vector3.zero;
    }
}
