/*
 * Shows a dialogue box for an NPC or for a narrator (null npc). Open fills in placeholders, wraps
 * and measures the text, and sets the portrait and title. It then positions the box and starts a
 * cinematic. Update grows the box toward the measured height and reveals characters over time,
 * with a 0.6 s pause per sentence-ending mark. It closes either after autoCloseTime or on continue
 * input once all text is shown. Close either fades the narration out and calls EndDialogue after 1
 * s, or calls it at once. For normal dialogue, confirmDelegate runs on the confirming input; for
 * narration it runs in EndDialogue.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;

public class DialogueView : MonoBehaviour {
    public tk2dClippedSprite PortraitSprite;
	public GameObject Portrait;
	public tk2dTextMesh Title;
    public tk2dTextMesh Text;
	public UIOpeningAnim OpeningAnim;
	public tk2dSlicedSprite Background;
	public tk2dSlicedSprite TextBackground;
    public GameObject Header;
    public float LettersPerSecond = 50f;
	public int AsianLatinSymbolsPerLine = 20;
	public int AsianSymbolsPerLine = 15;
	public float AsianHeightPerLine = 12f;
	public float AsianLettersPerSecond = 25f;
	public float BaseHeight;
    public float BaseTextboxHeight;
	public float HeaderOffset;
    public tk2dSlicedSprite NarrationBackground;
	
    protected NPC currentNpc;
    protected float timeSinceStart;
    protected string currentText = string.Empty;
    protected bool isConfirmed;
    protected DialogueDelegate confirmDelegate;

    protected int charsDisplayed;
    protected int pauseEncountered;
    protected float startTextHeight;
    protected float targetTextHeight;
    protected Vector3 originPos;
    protected bool useNarrationBackground;
    protected float autoCloseTime;
	protected bool useNpcPos;
	protected Vector3 offset;
	protected Vector3 originTitlePos;
	protected bool isAsianText;
	protected bool containsAsianText;
	
    public bool IsOpen { get; protected set; }

    public delegate void DialogueDelegate();

    /// <summary>
    /// The instance is looked up through UIController on every access.
    /// </summary>
    static public DialogueView Instance {
		get { return UIController.Instance.Dialogue; }
	}

    /// <summary>
    /// The starting positions are stored before any Open moves the box; the narrator and
    /// fixed-position paths return to them.
    /// </summary>
    protected void Awake() {
        originPos = transform.localPosition;
		originTitlePos = Title.transform.localPosition;
    }

    protected void Start() {
        gameObject.SetActive(false);
    }

    public void Open(NPC npc, string text, string title, DialogueDelegate confirmDelegate, bool useNarrationBackground = false, float autoCloseTime = 0f,
		bool useNpcPos = true, Vector3 offset = default(Vector3)) {
		this.useNpcPos = useNpcPos;
		this.offset = offset;
        timeSinceStart = 0f;
        charsDisplayed = 0;
        pauseEncountered = 0;
        this.confirmDelegate = confirmDelegate;
        this.useNarrationBackground = useNarrationBackground;
        this.autoCloseTime = autoCloseTime;
		// Cancels pending timers from an earlier dialogue, such as the 0.05 s Close or the 1 s
		// narration EndDialogue, so they can't close this one.
		Timer.EndTimers(gameObject, false); 
        isConfirmed = false; 

		// CRLF pairs are removed entirely, not turned into line breaks.
		text = text.Replace("\r\n", "");

	    // For female players, every rank placeholder that is built from the rank name with flag
	    // true is rewritten to the name with flag false. The braces are kept, so the name stays
	    // highlighted.
	    if(PlayerController.Instance.Gender == EGender.Female) {
		    foreach (EKeeperRank rank in Enum.GetValues(typeof(EKeeperRank)))
		    {
			    text = text.Replace("{" + PlayerController.Instance.Rank.GetKeeperRankName(rank, true) + "}", "{" + 
		    PlayerController.Instance.Rank.GetKeeperRankName(rank, false) + "}");
		    }
	    }
		
        // Carets in player-chosen names are doubled, so they are not read as tk2d inline style
        // codes.
        text = text.Replace("{PlayerName}", PlayerController.Instance.PlayerName.Replace("^","^^"));
        text = text.Replace("{Familiar}", PlayerController.Instance.GetFamiliarName().Replace("^","^^"));

		EKeeperRank currentRank = PlayerController.Instance.Rank.GetKeeperRank();
		text = text.Replace("{currentRank}", PlayerController.Instance.Rank.GetKeeperRankName(currentRank, false));
		// Ranks are counted from 1 for display: rank index 0 shows as the localized "rank", a
		// space and "1".
		text = text.Replace("{currentRankNr}", Utils.LOCA("rank", ELoca.UI)
		                                       + GameDefines.GetSpaceChar() 
		                                       + ((int)PlayerController.Instance.Rank.GetKeeperRank() + 1));					
		text = text.Replace("{nextRank}", PlayerController.Instance.Rank.GetKeeperRankName(
			PlayerController.Instance.Rank.GetNextKeeperRank(), false));
		text = text.Replace("{championsRequired}", 
			PlayerController.Instance.Rank.GetChampionsRequiredForNextRank().ToString());
		text = text.Replace("{championsDefeated}", ProgressManager.Instance.ChampionScores.Count.ToString());

		// Without a familiar, the {FamiliarTypeName} token is left in the text.
		if (PlayerController.Instance.Monsters.Familiar != null)
		{
			text = text.Replace("{FamiliarTypeName}", Utils.LocalizeString(PlayerController.Instance.Monsters.Familiar.
				GetComponent<MonsterFamiliar>().FamiliarTypeName));
		}

	    // The previous target becomes the starting height, so a follow-up Open with the same
	    // speaker grows or shrinks the box from its old size.
	    startTextHeight = targetTextHeight;
		isAsianText = OptionsManager.Instance.IsAsianLanguage();
		containsAsianText = Utils.ContainsAsianText(text);
		// Text containing Asian characters is wrapped here by counting symbols, with braces not
		// counted and '\n' resetting the count. In an Asian language, the line breaks right after
		// the symbol that reaches the limit. In other languages, the count keeps growing until a
		// space is reached; the break goes before that space, so the space starts the next line.
		// If the next character is Asian punctuation, the break moves back one symbol. For
		// example, with 15 symbols per line and '。' after the 15th symbol, that symbol and '。'
		// both go to the next line.
		if (containsAsianText)
		{
			currentText = string.Empty;
			int currentLine = 0;
			int textStartIndexOnCurrentLine = 0;
			int linesUsed = 1;
			int maxSymbolsPerLine = isAsianText ? AsianSymbolsPerLine : AsianLatinSymbolsPerLine;
			for (int indexInText = 0; indexInText < text.Length; indexInText++)
			{
				if (text[indexInText] != '{' && text[indexInText] != '}')
				{
					currentLine++;
					if (text[indexInText] == '\n')
					{
						currentLine = 0;
						linesUsed++;
					}
					if (currentLine >= maxSymbolsPerLine && indexInText + 1 < text.Length)
					{
						int insertionIndex = indexInText + 1;
						if (!isAsianText)
						{
							if (text[indexInText] != ' ')
							{
								continue;
							}
							insertionIndex--;
						}
						if (Utils.IsAsianPunctuationSign(text[indexInText + 1]))
						{
							insertionIndex--;
						}
						currentText += text.Substring(textStartIndexOnCurrentLine, insertionIndex - 
							textStartIndexOnCurrentLine) + "\n";
						textStartIndexOnCurrentLine = insertionIndex;
						currentLine = 0;
						linesUsed++;
					}
				}
			}
			currentText += text.Substring(textStartIndexOnCurrentLine, text.Length - textStartIndexOnCurrentLine);
			// For example, 3 lines at 12 units give 36. A single line still gets two lines'
			// height, 24.
			targetTextHeight = Mathf.Max(linesUsed * AsianHeightPerLine, AsianHeightPerLine * 2f);
		}
		else
		{
			// Braces are highlight markers and are not drawn, so they are stripped before the
			// height is measured; the minimum height is 24.
			currentText = Text.FormatText(text).Replace("\r\\n\n", "\r\n");
			Vector2 dimensions = Text.GetEstimatedMeshBoundsForString(currentText.Replace("{", string.Empty).Replace("}",
				string.Empty)).size;
			targetTextHeight = Mathf.Max(dimensions.y, 24f);
		}
		Text.color = GameDefines.Gray;
		
        // In narration mode the normal box, header and text frame are hidden, and a separate
        // background fades to 75 % black.
        Background.GetComponent<MeshRenderer>().enabled = !useNarrationBackground;
        Header.SetActive(!useNarrationBackground);
        TextBackground.GetComponent<MeshRenderer>().enabled = !useNarrationBackground;
        NarrationBackground.gameObject.SetActive(useNarrationBackground);
		if (useNarrationBackground) {
			ColorTween.StartTween(NarrationBackground.gameObject, GameDefines.BlackZeroA,
				new Color(0f, 0f, 0f, 0.75f), 0.5f, ColorTween.Type.Linear);
		}

        // The portrait and title are rebuilt only when the speaker changes to a non-null NPC. With
        // the same NPC, a new title argument does not replace the shown title.
        if (currentNpc != npc && npc != null) {
            Portrait.SetActive(true);

            // An NPC with a PlayerFollower shows the player's familiar: its sprite, shift and
            // animations, facing the follower's direction.
            if (npc.GetComponent<PlayerFollower>() != null)
            {
                PortraitSprite.Shift = PlayerController.Instance.Monsters.Familiar.Shift;
                PortraitSprite.SetSprite(PlayerController.Instance.Monsters.Familiar.Sprite.Collection, 
                    PlayerController.Instance.Monsters.Familiar.Sprite.spriteId);
				Utils.SetPortraitRect(PortraitSprite, PlayerController.Instance.Monsters.Familiar.PortraitOffset, 
                    PlayerController.Instance.Follower.Direction);
                Portrait.GetComponent<MonsterPortrait>().Animator.Library = PlayerController.Instance.Monsters.
                    Familiar.Animator.Library;
                Portrait.GetComponent<MonsterPortrait>().Animator.Play("idle");
            }
            else
            {
                PortraitSprite.Shift = EShift.Normal;
                PortraitSprite.SetSprite(npc.GetComponent<tk2dBaseSprite>().Collection,
                    npc.GetComponent<tk2dBaseSprite>().spriteId);
                Utils.SetPortraitRect(PortraitSprite, npc.PortraitOffset, npc.transform.localScale.x);
                // The portrait animates only if the NPC has an animator with an "idle" clip;
                // otherwise the portrait animator is stopped.
                if (npc.GetComponent<tk2dSpriteAnimator>() != null
                    && npc.GetComponent<tk2dSpriteAnimator>().GetClipByName("idle") != null)
                {
                    Portrait.GetComponent<MonsterPortrait>().Animator.Library = npc.GetComponent<tk2dSpriteAnimator>().
                        Library;
                    Portrait.GetComponent<MonsterPortrait>().Animator.Play("idle");
                }
                else
                {
                    Portrait.GetComponent<MonsterPortrait>().Animator.Stop();
                }
            }

			// A null or empty title falls back to the NPC's name.
			if (title != null && title != string.Empty)
			{
			    Title.text = title;
			}
			else
			{
			    Title.text = npc.GetName();
			}
        }

        // When the speaker changes or the box was closed, the start height equals the target, so
        // there is no grow animation, and the opening animation plays. When the same speaker
        // continues, only the height lerp is refreshed.
        if (currentNpc != npc || !IsOpen) {
            startTextHeight = targetTextHeight;
            UpdateBackgroundSize();
			UpdateTextboxPos(npc, offset);
            OpeningAnim.Open();
        }
        else {
            UpdateBackgroundSize();            
        }

        currentNpc = npc;
		// The narrator has no portrait, so the title moves 36 units left into that space and the
		// box returns to its original position.
		if(currentNpc == null) { 
            Title.text = title; 
			Title.transform.localPosition = originTitlePos + Vector3.left * 36f;
			Portrait.SetActive(false);
			transform.localPosition = originPos;
		}
		else {
			Title.transform.localPosition = originTitlePos;
		}

		// The cinematic starts only on the change from closed to open; EndDialogue ends it.
		if(!IsOpen) {
            GameStateManager.Instance.StartCinematic(this);
        }
        IsOpen = true;
    }

	/// <summary>
	/// The box uses its original position plus offset when there is no NPC, the NPC is a prefab,
	/// combat is running or useNpcPos is false. Otherwise it sits above the NPC relative to the
	/// camera. For example, NPC y 10, box height 40 and sprite height 32 give y = 10 + 20 + 16 + 4
	/// = 50. The x value is clamped so a box 200 wide stays within −132..132 of a 464-unit span.
	/// OpeningAnim receives the result as its root position.
	/// </summary>
	protected void UpdateTextboxPos(NPC npc, Vector3 offset) {
		if(npc == null || Utils.IsPrefab(npc.gameObject) || GameStateManager.Instance.IsCombat() || !useNpcPos) {
			transform.localPosition = originPos + offset;
			OpeningAnim.OriginalRootPos = transform.localPosition;
			return;
		}

		Vector2 monsterHeight;
		Monster monster = npc.GetComponent<Monster>();
		if(monster != null) {
			monsterHeight = monster.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
		}
		else {
			monsterHeight = npc.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size;
		}
		Vector3 relativePos = npc.transform.position - CameraController.Instance.transform.position;
		transform.localPosition = new Vector3(Mathf.RoundToInt(relativePos.x), 
			Mathf.RoundToInt(relativePos.y + Background.dimensions.y / 2f + monsterHeight.y / 2f + 4f),
			transform.localPosition.z) + offset;

		transform.localPosition = Utils.VectorChangeX(transform.localPosition, 
			Mathf.Clamp(transform.localPosition.x, (-464 / 2) + (Background.dimensions.x/ 2), (464 / 2) -(Background.dimensions.x/ 2)));
		
		OpeningAnim.OriginalRootPos = transform.localPosition;
	}

	/// <summary>
	/// IsOpen is cleared at once in both branches, so Update stops revealing text even while the
	/// narration fade runs for 1 s.
	/// </summary>
	public void Close() {
        if (useNarrationBackground) {
			ColorTween.StartTween(NarrationBackground.gameObject, new Color(0f, 0f, 0f, 0.75f),
                GameDefines.BlackZeroA, 1f, ColorTween.Type.Linear);
            ColorTween.StartTween(Text.gameObject, GameDefines.Gray, GameDefines.GrayZeroA,
				1f, ColorTween.Type.Linear);
            Timer.StartTimer(gameObject, 1f, EndDialogue);
        }
        else {
            OpeningAnim.Close();
            EndDialogue();
        }

        IsOpen = false;
        isConfirmed = false;
    }

    /// <summary>
    /// Here the delegate runs only for narration. Normal dialogue already ran and cleared it in
    /// Update when confirmed.
    /// </summary>
    protected void EndDialogue() {
        GameStateManager.Instance.EndCinematic(this); 
        currentNpc = null;
        if (confirmDelegate != null && useNarrationBackground) {
            confirmDelegate.Invoke();
            confirmDelegate = null;
        }
    }

    /// <summary>
    /// The lerp factor timeSinceStart * 10 reaches the target after 0.1 s; at 0.05 s the box is
    /// halfway. Header and text are placed from half the height.
    /// </summary>
    protected void UpdateBackgroundSize() {
        float textHeight = Mathf.Lerp(startTextHeight, targetTextHeight, timeSinceStart * 10f);
        Background.dimensions = new Vector2(Background.dimensions.x, textHeight + BaseHeight);
		TextBackground.dimensions = new Vector2(TextBackground.dimensions.x, textHeight + BaseTextboxHeight);
		Header.transform.localPosition = Utils.VectorChangeY(Header.transform.localPosition, textHeight / 2f + HeaderOffset);
		Text.transform.localPosition = Utils.VectorChangeY(Text.transform.localPosition, textHeight / 2f);
    }

    protected void Update() {
		if (IsOpen && !isConfirmed) {
            timeSinceStart += Time.deltaTime;
            UpdateBackgroundSize();
	        UpdateTextboxPos(currentNpc, offset);

		    // The reveal waits 0.5 s in narration and 0.2 s otherwise, and each pause found costs
		    // 0.6 s. For example, at 50 letters/s, time 1.0 and one pause give (1.0 − 0.2 − 0.6) ×
		    // 50 = 10 characters. Mathf.Max keeps the count from going down when a new pause is
		    // detected.
		    float timeBeforeStart = useNarrationBackground ? 0.5f : 0.2f;
            float charsPerSecond = isAsianText ? AsianLettersPerSecond : LettersPerSecond;
            charsDisplayed = (int) Mathf.Max(charsDisplayed, 
                (timeSinceStart - timeBeforeStart - 0.6f * pauseEncountered) * charsPerSecond);
			charsDisplayed = Mathf.Min(charsDisplayed, currentText.Length);
			string newTextSubstr = currentText.Substring(0, charsDisplayed);
			// If the cut falls inside a highlight, an opening brace has no closing brace yet, so a
			// colour end is appended to close the partial highlight.
			bool colorTextOpen = newTextSubstr.LastIndexOf('{') > newTextSubstr.LastIndexOf('}');
			newTextSubstr = GameDefines.ReplaceTextHighlights(newTextSubstr, false);
            if (colorTextOpen) {
				newTextSubstr += GameDefines.GetColorFormatingEnd(containsAsianText);
			}
            Text.text = newTextSubstr;

	        if (isAsianText) {
		        // Pauses are counted from the shown sentence-ending marks, minus the regex
		        // matches. If the shown text ends in '？' and the next hidden character is '！', one
		        // pause is dropped, so the reveal doesn't stop between them.
		        pauseEncountered = Text.text.Count(f => f == '\u3002') //'。'
		                           + Text.text.Count(f => f == '\uff1f') //'？'
		                           + Text.text.Count(f => f == '\uff01') //'！'
		                           - Regex.Matches(Text.text, @"\b？！\b").Count;
		        if (Text.text.Length > 0 && Text.text[Text.text.Length - 1] == '\uff1f' //'？'
		            && currentText.Length > Text.text.Length && currentText[Text.text.Length] == '\uff01') //'！'
		        {
			        pauseEncountered--;
		        }
	        }
	        else {
		        // The same counting as above, using Latin '.', '?' and '!'.
		        pauseEncountered = Text.text.Count(f => f == '.')
		                           + Text.text.Count(f => f == '?')
		                           + Text.text.Count(f => f == '!')
		                           - Regex.Matches(Text.text, @"\b?!\b").Count;
		        if (Text.text.Length > 0 && Text.text[Text.text.Length - 1] == '?'
		            && currentText.Length > Text.text.Length && currentText[Text.text.Length] == '!')
		        {
			        pauseEncountered--;
		        }
	        }

            // With autoCloseTime set, the box closes on time and continue input is ignored.
            if (autoCloseTime > 0f)
            {
                if (timeSinceStart > autoCloseTime) { Close(); }
            }
            else if (InputController.Instance.GetContinueDown()) {
                if (charsDisplayed >= currentText.Length) {
                    // The first press that comes after all text is shown confirms. isConfirmed
                    // stops Update, and Close runs 0.05 s later. The delegate is cleared before it
                    // is invoked, so a delegate that calls Open keeps its new confirmDelegate, and
                    // Open's EndTimers cancels this pending Close.
                    Timer.StartTimer(gameObject, 0.05f, Close);
                    isConfirmed = true;
                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuConfirm);
                    if (confirmDelegate != null && !useNarrationBackground) {
                        DialogueDelegate confirmDelegateTmp = confirmDelegate;
                        confirmDelegate = null;
                        confirmDelegateTmp.Invoke();
                    }
                }
                else {
                    // A press while text is still appearing jumps the reveal and height lerp
                    // ahead. For example, with two pauses at 50 letters/s, this allows (10 − 0.2 −
                    // 1.2) × 50 = 430 characters.
                    timeSinceStart = 10;
                }
            }
        }
    }
}
