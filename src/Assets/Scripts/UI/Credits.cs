/*
 * Builds paged credits from a text asset and plays them as a fading slideshow. Start parses the
 * text into sections and passes each to AddPage, which splits long ones into several pages. Open
 * fades in the backdrop and schedules ShowNextEntry, which lays out one page in one or two columns
 * and starts an autoplay countdown. While a page is on screen, Update advances on Confirm or when
 * the countdown runs out, stops on Cancel, and pauses or resumes on Interact. Advance and Stop
 * fade the text and wait 0.5 seconds, then show the next page or Close back to the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Credits : MonoBehaviour
	{
		protected int currentPage;

		protected List<Page> pages = new List<Page>();

		/// <summary>
		/// Seconds left before autoplay advances; Update counts it down unless autoplay is stopped.
		/// </summary>
		protected float continueTimer;

		protected bool autoplayStopped;

		/// <summary>
		/// True from ShowNextEntry until Advance or Stop; it gates input in Update and keeps
		/// Advance, Stop and ToggleAutoplay from firing twice during a fade.
		/// </summary>
		protected bool isShowingText;

		public tk2dSlicedSprite Background;

		public MainMenu MainMenu;

		public TextAsset CreditsText;

		public tk2dTextMesh Title;

		public List<tk2dTextMesh> Content;

		public tk2dTextMesh AutoPlayHint;

		public GameObject ButtonsRoot;

		/// <summary>
		/// Sections longer than this are split; half of it is the limit for a single column.
		/// </summary>
		public int MaxLinesPerPage = 26;

		private void Start()
		{
			// Hidden until Open; the texts start fully transparent so the first fade-in starts
			// from nothing.
			base.gameObject.SetActive(false);
			this.Content[0].color = GameDefines.GrayZeroA;
			this.Content[1].color = GameDefines.GrayZeroA;
			this.Title.color = GameDefines.GrayZeroA;
			string[] lines = this.CreditsText.text.Split(new char[]
			{
				'\n'
			});
			Credits.Page page = default(Credits.Page);
			bool isFirstPage = true;
			// A line starting with '*' begins a new section titled by the rest of the line; other
			// non-empty lines join the current section, and empty lines are skipped.
			foreach (string line in lines)
			{
				if (!(line == string.Empty))
				{
					if (line[0] == '*')
					{
						// A section is only flushed when a later header arrives, so the first
						// header has nothing to flush.
						if (!isFirstPage)
						{
							this.AddPage(page);
						}
						else
						{
							isFirstPage = false;
						}
						page = default(Credits.Page);
						page.Content = new List<string>();
						page.Title = line.Substring(1);
					}
					else
					{
						page.Content.Add(this.ProcessEntry(line));
					}
				}
			}
			// Flushes the last section, which has no following header.
			this.AddPage(page);
		}

		private string ProcessEntry(string original)
		{
			// Replaces each listed accented letter with a plain one, e.g. "ö" becomes "o" and "ß"
			// becomes "s".
			return original.Replace('ã', 'a').Replace('é', 'e').Replace('ß', 's').Replace('ö', 'o').Replace('ä', 'a').Replace('ü', 'u');
		}

		protected void AddPage(Credits.Page page)
		{
			int pageCount = Mathf.CeilToInt((float)page.Content.Count / (float)this.MaxLinesPerPage);
			int linesPerPage = Mathf.CeilToInt((float)page.Content.Count / (float)pageCount);
			// Rounds an odd count up to even so the two columns in ShowNextEntry come out equal.
			linesPerPage += linesPerPage % 2;
			// Remembers where the section starts so the first chunk can be inserted ahead of the
			// split pages the loop appends.
			int index = this.pages.Count;
			for (int i = 1; i < pageCount; i++)
			{
				Credits.Page splitPage;
				splitPage.Content = new List<string>();
				splitPage.Title = page.Title;
				for (int j = 0; j < linesPerPage; j++)
				{
					int lineIndex = i * linesPerPage + j;
					if (lineIndex >= page.Content.Count)
					{
						break;
					}
					splitPage.Content.Add(page.Content[lineIndex]);
				}
				this.pages.Add(splitPage);
			}
			if (pageCount > 1)
			{
				// Page is a struct copy, but Content is the same list, so trimming here leaves
				// only the first chunk on the inserted page.
				page.Content.RemoveRange(linesPerPage, page.Content.Count - linesPerPage);
			}
			this.pages.Insert(index, page);
		}

		public void Open()
		{
			base.gameObject.SetActive(true);
			ColorTween.StartTween(this.Background.gameObject, GameDefines.BlackZeroA, new Color(0f, 0f, 0f, 0.9f), 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			// Pages are built once in Start; Open only resets playback, so reopening starts from
			// the first page.
			this.currentPage = 0;
			this.continueTimer = 0f;
			this.autoplayStopped = false;
			this.UpdateAutoplayText();
			Timer.StartTimer(base.gameObject, 0.5f, new Timer.TimeoutFunction(this.ShowNextEntry), false);
		}

		private void ShowNextEntry()
		{
			// "||" in a title line marks a line break.
			this.Title.text = this.pages[this.currentPage].Title.Replace("||", "\n");
			ColorTween.StartTween(this.Title.gameObject, new Color(0.5f, 0.4f, 0f, 0f), new Color(0.5f, 0.4f, 0f, 1f), 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			ColorTween.StartTween(this.Content[0].gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			// Up to MaxLinesPerPage/2 lines (13 at the default) fit in one column; longer pages
			// put ceil(count/2) in the first column, e.g. 16 lines gives 8 and 8, and 15 gives 8
			// and 7.
			int linesPerColumn = (this.pages[this.currentPage].Content.Count <= this.MaxLinesPerPage / 2) ? this.pages[this.currentPage].Content.Count : Mathf.CeilToInt((float)this.pages[this.currentPage].Content.Count / 2f);
			string columnText = string.Empty;
			for (int i = 0; i < linesPerColumn; i++)
			{
				if (columnText != string.Empty)
				{
					columnText += "\n";
				}
				columnText += this.pages[this.currentPage].Content[i];
			}
			this.Content[0].text = columnText;
			// Raises the title by half the combined estimated heights of the first column and the
			// title, minus 5.
			this.Title.transform.localPosition = Utils.VectorChangeY(this.Title.transform.localPosition, (this.Content[0].GetEstimatedMeshBoundsForString(this.Content[0].text).size.y + this.Title.GetEstimatedMeshBoundsForString(this.Title.text).size.y) / 2f - 5f);
			if (this.pages[this.currentPage].Content.Count > this.MaxLinesPerPage / 2)
			{
				// Moves the first column to the mirror of the second column's X so the pair is
				// centred.
				this.Content[0].transform.localPosition = Utils.VectorChangeX(this.Content[0].transform.localPosition, -this.Content[1].transform.localPosition.x);
				ColorTween.StartTween(this.Content[1].gameObject, GameDefines.GrayZeroA, GameDefines.Gray, 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
				columnText = string.Empty;
				for (int j = 0; j < linesPerColumn; j++)
				{
					// Skips indexes past the end, so an odd count leaves the second column one
					// line short.
					if (j + linesPerColumn < this.pages[this.currentPage].Content.Count)
					{
						if (columnText != string.Empty)
						{
							columnText += "\n";
						}
						columnText += this.pages[this.currentPage].Content[j + linesPerColumn];
					}
					this.Content[1].text = columnText;
				}
			}
			else
			{
				this.Content[0].transform.localPosition = Utils.VectorChangeX(this.Content[0].transform.localPosition, 0f);
				this.Content[1].color = GameDefines.GrayZeroA;
			}
			// Reading time grows with length: 16 lines gives 3 + 1.6 = 4.6 seconds.
			this.continueTimer = 3f + (float)this.pages[this.currentPage].Content.Count * 0.1f;
			this.isShowingText = true;
			this.ButtonsRoot.SetActive(true);
		}

		private void Close()
		{
			ColorTween.StartTween(this.Background.gameObject, new Color(0f, 0f, 0f, 0.9f), GameDefines.BlackZeroA, 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			this.MainMenu.ReturnFromSubMenu();
		}

		private void Update()
		{
			if (this.isShowingText)
			{
				if (!this.autoplayStopped)
				{
					this.continueTimer -= Time.deltaTime;
				}
				if (InputController.Instance.GetKeyDown(EInputType.Confirm) || this.continueTimer <= 0f)
				{
					this.Advance();
				}
				else if (InputController.Instance.GetKeyDown(EInputType.Cancel))
				{
					this.Stop();
				}
				else if (InputController.Instance.GetKeyDown(EInputType.Interact))
				{
					this.ToggleAutoplay();
				}
			}
		}

		private void UpdateAutoplayText()
		{
			// The hint names what Interact will do next: "Continue" while paused, "Stop" while
			// autoplaying.
			if (this.autoplayStopped)
			{
				this.AutoPlayHint.text = Utils.LOCA("Continue", ELoca.UI);
			}
			else
			{
				this.AutoPlayHint.text = Utils.LOCA("Stop", ELoca.UI);
			}
		}

		private void FadeoutText()
		{
			ColorTween.StartTween(this.Content[0].gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			ColorTween.StartTween(this.Title.gameObject, new Color(0.5f, 0.4f, 0f, 1f), new Color(0.5f, 0.4f, 0f, 0f), 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			// Depends on currentPage still pointing at the page being hidden, which is why Advance
			// calls this before incrementing.
			if (this.pages[this.currentPage].Content.Count > this.MaxLinesPerPage / 2)
			{
				ColorTween.StartTween(this.Content[1].gameObject, GameDefines.Gray, GameDefines.GrayZeroA, 0.5f, ColorTween.Type.Linear, 0f, false, 0, false);
			}
		}

		public void Advance()
		{
			if (this.isShowingText)
			{
				this.isShowingText = false;
				this.FadeoutText();
				this.continueTimer = 0f;
				if (this.currentPage < this.pages.Count - 1)
				{
					this.currentPage++;
					Timer.StartTimer(base.gameObject, 0.5f, new Timer.TimeoutFunction(this.ShowNextEntry), false);
				}
				else
				{
					this.FadeoutText();
					this.ButtonsRoot.SetActive(false);
					Timer.StartTimer(base.gameObject, 0.5f, new Timer.TimeoutFunction(this.Close), false);
				}
			}
		}

		public void Stop()
		{
			if (this.isShowingText)
			{
				this.FadeoutText();
				this.continueTimer = 0f;
				this.isShowingText = false;
				this.ButtonsRoot.SetActive(false);
				Timer.StartTimer(base.gameObject, 0.5f, new Timer.TimeoutFunction(this.Close), false);
			}
		}

		/// <summary>
		/// Only flips the paused flag; continueTimer keeps its remaining value, so resuming
		/// continues the same countdown.
		/// </summary>
		public void ToggleAutoplay()
		{
			if (this.isShowingText)
			{
				this.autoplayStopped = !this.autoplayStopped;
				this.UpdateAutoplayText();
			}
		}

		protected struct Page
		{
			public string Title;

			public List<string> Content;
		}
	}
