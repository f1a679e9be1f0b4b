using UnityEngine;

namespace Host
{
	/// <summary>The blank art every sprite, animator and text shares: one empty sprite, one clip per animation name the
	/// game plays (looping ones one frame long, one-shot ones a third of a second), and a font.</summary>
	public static class Art
	{
		static readonly string[] loops = { "idle", "walk", "jump", "falling", "combatIdle", "swim", "ride", "ride2", "rideMove", "rideMove2",
			"flying", "fly", "normal", "left", "right", "lift", "pushed", "PullLeft", "PullRight", "chest", "Open", "collapse", "end" };
		static readonly string[] once = { "attack", "attackSpecial", "attackFast", "hit", "order", "landing", "land", "startWalk", "startFalling" };

		public static tk2dSpriteCollectionData Collection { get; private set; }
		public static tk2dSpriteAnimation Library { get; private set; }
		public static tk2dFontData Font { get; private set; }
		public static UnityEngine.Font TextMeshFont { get; private set; }

		/// <summary>Builds the art assets (once per boot: a reset engine forgets them).</summary>
		public static void Make()
		{
			Collection = EngineLoop.BuildAsset(() => new GameObject("BlankSprites").AddComponent<tk2dSpriteCollectionData>());
			Collection.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "blank" } };
			Font = EngineLoop.BuildAsset(() => new GameObject("BlankFont").AddComponent<tk2dFontData>());
			TextMeshFont = new UnityEngine.Font("BlankFont");
			Library = EngineLoop.BuildAsset(() => new GameObject("BlankAnimations").AddComponent<tk2dSpriteAnimation>());
			var clips = new tk2dSpriteAnimationClip[loops.Length + once.Length];
			for (int i = 0; i < clips.Length; i++)
			{
				bool loop = i < loops.Length;
				clips[i] = new tk2dSpriteAnimationClip
				{
					name = loop ? loops[i] : once[i - loops.Length],
					fps = 12f,
					wrapMode = loop ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once,
					frames = Frames(loop ? 1 : 4),
				};
			}
			Library.clips = clips;
		}

		static tk2dSpriteAnimationFrame[] Frames(int count)
		{
			var frames = new tk2dSpriteAnimationFrame[count];
			for (int i = 0; i < count; i++)
				frames[i] = new tk2dSpriteAnimationFrame { spriteCollection = Collection, spriteId = 0 };
			return frames;
		}

		/// <summary>Gives a new art component its blank content: sprites the blank sprite (16 px square), animators the clips, text meshes a font, particle effects a single play.</summary>
		public static void Dress(Component c)
		{
			tk2dBaseSprite sprite = c as tk2dBaseSprite;
			if (sprite != null && sprite.Collection == null)
			{
				sprite.Collection = Collection;
				if (sprite.dimensions == Vector2.zero)
					sprite.dimensions = new Vector2(16f, 16f);
			}
			tk2dSpriteAnimator animator = c as tk2dSpriteAnimator;
			if (animator != null && animator.Library == null)
				animator.Library = Library;
			tk2dTextMesh text = c as tk2dTextMesh;
			if (text != null && text.font == null)
				text.font = Font;
			TextMesh mesh = c as TextMesh;
			if (mesh != null && mesh.font == null)
				mesh.font = TextMeshFont;   // the Asian texts' font
			ParticleSystem particles = c as ParticleSystem;
			if (particles != null)
			{
				ParticleSystem.MainModule main = particles.main;
				main.loop = false;   // a blank effect plays once, so ParticleAutoDestroyer sees it end
			}
		}
	}
}
