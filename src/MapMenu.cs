/*
 * Shows the explored outdoor world map as a scrollable grid of tile views under Root, in one of
 * three open modes. Open builds views for newly explored tiles, places the pulsing player dot, and
 * then either centres on the player or, when teleporting, selects the teleporter the player stands
 * on. While the map is open, Update eases Root toward the target scroll offsets each frame and
 * handles closing. It also moves the selection through two sorted teleporter lists, or scrolls
 * with keys and screen-edge mouse zones. ConfirmTeleporting, reached by key or by
 * ProcessMouseInput, either returns to exploring or starts a scene change.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapMenu : MonoBehaviour
{
    public tk2dTiledSprite PlayerDot;
    public MinimapTileView TilePrefab;
    public UIOpeningAnim OpeningAnim;
    public GameObject Root;
    /// <summary>
    /// Scroll limits in Root-local units; SetScrollXOffset and SetScrollYOffset clamp targets into
    /// them, and UpdateArrows compares against them.
    /// </summary>
    public int MaxScrollLeft;
    public int MaxScrollRight;
    public int MaxScrollTop;
    public int MaxScrollBottom;
    public tk2dSprite LeftArrow;
    public tk2dSprite RightArrow;
    public tk2dSprite TopArrow;
    public tk2dSprite BottomArrow;

    public Vector2 TileSize = new Vector2(8, 8);

    public float ScrollSpeed = 30;

    public void ResetPlayerPosition()
    {
        playerPosition = new Vector2(1000, 1000);
    }

    protected Vector2 playerPosition = new Vector2(1000,1000);

    protected List<MinimapTileView> tiles;

    protected bool isOpen = false;

    /// <summary>
    /// Both lists hold the same teleporters, added in InitMapTiles; Open sorts one by world x and
    /// the other by world y so arrow keys can step through them spatially.
    /// </summary>
    protected List<TeleportSelectable> teleportsHorizontalSorted = new List<TeleportSelectable>();
    protected List<TeleportSelectable> teleportsVerticalSorted = new List<TeleportSelectable>();

    protected TeleportSelectable CurrentlySelectedTeleport;

    /// <summary>
    /// The teleporter under the player when teleport mode opened; confirming it acts as a cancel.
    /// </summary>
    protected TeleportSelectable StartTeleport;

    protected EOpenType openType;

    protected SelectionView selectionView;

    /// <summary>
    /// The scroll* fields are the clamped targets, and the actual* fields trail them each frame to
    /// give eased scrolling.
    /// </summary>
    protected float scrollXOffset = 0;
    protected float actualXOffset = 0;

    protected float scrollYOffset = 0;
    protected float actualYOffset = 0;

    public enum EOpenType { Standalone, IngameMenu, Teleporting};

    /// <summary>
    /// Captured before any offset is applied, so UpdateRootPosition can add offsets to it without
    /// drift.
    /// </summary>
    protected Vector3 originalRootPos;

    void Awake()
    {
        // Added in Awake so the component already exists when Start calls Init.
        selectionView = gameObject.AddComponent<SelectionView>();

        originalRootPos = Root.transform.localPosition;
    }

    void Start()
    {
        // Starts hidden; Update does not run until Open reactivates the object.
        gameObject.SetActive(false);

        selectionView.Init();

        // InitMapTiles and Clear both rely on this list existing.
        tiles = new List<MinimapTileView>();
    }

    /// <summary>
    /// Only tiles that are explored and have no view yet get one, so calling this on every Open
    /// adds just the newly explored tiles.
    /// </summary>
    public void InitMapTiles()
    {
        foreach (MinimapEntry e in PlayerController.Instance.Minimap.Entries)
        {
            if (!e.MapData.IsIndoor)
            {
                // Explored and MinimapTileViews are indexed row-major over the entry's width times
                // height.
                int tileCount = (int)e.MapData.Size.x * (int)e.MapData.Size.y;
                for (int i = 0; i < tileCount; i++)
                {
                    if (e.Explored[i] && e.MinimapTileViews[i] == null)
                    {
                        GameObject tileGo = Instantiate(TilePrefab.gameObject);
                        MinimapTileView tile = tileGo.GetComponent<MinimapTileView>();

                        e.MinimapTileViews[i] = tile;

                        tileGo.transform.SetParent(Root.transform, false);

                        // Example: with a width of 5, i = 13 gives x = 3 and y = 2; with entry
                        // Position (10, 4) and TileSize 8, the tile lands at local (104, 48).
                        int x = i % (int)e.MapData.Size.x;
                        int y = i / (int)e.MapData.Size.x;

                        tileGo.transform.localPosition = new Vector3((e.Position.x + x) * TileSize.x, (e.Position.y + y) * TileSize.y, 0);

                        tiles.Add(tile);

                        tile.DisplayTile(e, x, y);

                        // The teleporter tile's TeleportSelectable is linked back to its entry so
                        // sorting and scene changes can read its map data.
                        if (e.MapData.HasTeleporter && e.MapData.TeleporterPos.x == x && e.MapData.TeleporterPos.y == y)
                        {
                            TeleportSelectable t = tile.Teleporter.GetComponent<TeleportSelectable>();
                            t.MinimapEntry = e;
                            teleportsHorizontalSorted.Add(t);

                            teleportsVerticalSorted.Add(t);
                        }
                    }
                }
            }
        }
    }

    public void Open(EOpenType openType)
    {
        gameObject.SetActive(true);
        OpeningAnim.Open();

        isOpen = true;

        this.openType = openType;

        UIController.Instance.AreaTitle.Hide();

        ColorTween.StartTween(PlayerDot.gameObject, new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0.75f), 1f, ColorTween.Type.PulseEndless);

        // Entry position plus in-entry position gives world tile coordinates, matching how tiles
        // are placed in InitMapTiles.
        Vector2 playerWorldPosition = PlayerController.Instance.Minimap.PlayerPosition + PlayerController.Instance.Minimap.CurrentEntry.Position;

        // A z of -1 keeps the dot in front of the tiles at z 0.
        PlayerDot.transform.localPosition = new Vector3(playerWorldPosition.x * TileSize.x, playerWorldPosition.y * TileSize.y, -1);

        InitMapTiles();

        if (openType == EOpenType.Teleporting)
        {
            foreach(TeleportSelectable t in teleportsHorizontalSorted)
            {
                // The start teleporter is the one in the current entry whose tile matches the
                // player's tile position.
                if (t.MinimapEntry == PlayerController.Instance.Minimap.CurrentEntry && t.MinimapEntry.MapData.TeleporterPos.x == PlayerController.Instance.Minimap.PlayerPosition.x && t.MinimapEntry.MapData.TeleporterPos.y == PlayerController.Instance.Minimap.PlayerPosition.y)
                {
                    StartTeleport = t;
                    break;
                }
            }

            // The sort key is world x, meaning entry offset plus the teleporter's tile within the
            // entry.
            teleportsHorizontalSorted.Sort(delegate (TeleportSelectable x, TeleportSelectable y)
            {
                return (x.MinimapEntry.Position.x + x.MinimapEntry.MapData.TeleporterPos.x).CompareTo(y.MinimapEntry.Position.x + y.MinimapEntry.MapData.TeleporterPos.x);
            }
            );

            teleportsVerticalSorted.Sort(delegate (TeleportSelectable x, TeleportSelectable y)
            {
                return (x.MinimapEntry.Position.y + x.MinimapEntry.MapData.TeleporterPos.y).CompareTo(y.MinimapEntry.Position.y + y.MinimapEntry.MapData.TeleporterPos.y);
            }
            );

            // Scrolls to the start teleporter without animating the selection frame.
            SelectNewTeleport(StartTeleport, false);
        }
        else
        {
            selectionView.SetEnabled(false);
            // Targets the player dot; the clamp may keep it off centre near the scroll limits.
            SetScrollXOffset(PlayerDot.transform.localPosition.x);
            SetScrollYOffset(PlayerDot.transform.localPosition.y);

            if(openType == EOpenType.Standalone)
            {
                GameStateManager.Instance.SetState(GameStateManager.GameStates.IngameMenu);
            }
        }

        // Snapping the eased offsets to their targets makes the map appear in place instead of
        // sliding in.
        actualXOffset = scrollXOffset;
        actualYOffset = scrollYOffset;


        UpdateArrows();
        UpdateRootPosition();
    }

    public void Close()
    {
        OpeningAnim.Close();

        selectionView.Clear();

        isOpen = false;
    }

    /// <summary>
    /// Each arrow is opaque gray only while there is room left to scroll that way; teleport mode
    /// hides all four because keys move the selection instead.
    /// </summary>
    void UpdateArrows()
    {
        if(openType == EOpenType.Teleporting)
        {
            LeftArrow.color = GameDefines.GrayZeroA;
            RightArrow.color = GameDefines.GrayZeroA;
            TopArrow.color = GameDefines.GrayZeroA;
            BottomArrow.color = GameDefines.GrayZeroA;
        }
        else
        {
            LeftArrow.color = scrollXOffset > MaxScrollLeft ? GameDefines.Gray : GameDefines.GrayZeroA;
            RightArrow.color = scrollXOffset < MaxScrollRight ? GameDefines.Gray : GameDefines.GrayZeroA;
            TopArrow.color = scrollYOffset < MaxScrollTop ? GameDefines.Gray : GameDefines.GrayZeroA;
            BottomArrow.color = scrollYOffset > MaxScrollBottom ? GameDefines.Gray : GameDefines.GrayZeroA;
        }
    }

    void UpdateRootPosition()
    {
        // Root moves opposite to the offset, rounded to whole units; an offset of 37.6 shifts Root
        // by -38.
        Root.transform.localPosition = originalRootPos + new Vector3(Mathf.RoundToInt(-actualXOffset), Mathf.RoundToInt(-actualYOffset), 0);
    }

    /// <summary>
    /// Destroys every tile view and empties both teleporter lists, so a later InitMapTiles rebuilds
    /// them.
    /// </summary>
    public void Clear()
    {
        foreach(MinimapTileView t in tiles)
        {
            Destroy(t.gameObject);
        }

        teleportsHorizontalSorted.Clear();
        teleportsVerticalSorted.Clear();

        tiles.Clear();
    }

    void Update()
    {
        if (isOpen && GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu))
        {
            if (InputController.Instance.GetKeyDown(EInputType.Cancel) || InputController.Instance.GetKeyDown(EInputType.Map))
            {
                // Cancel and Map both close; the follow-up depends on how the map was opened.
                Close();

                if (openType == EOpenType.Teleporting)
                {
                    UIController.Instance.Minimap.Show();
                    GameStateManager.Instance.SetState(GameStateManager.GameStates.Exploring);
                }
                else if(openType == EOpenType.IngameMenu)
                {
                    UIController.Instance.IngameMenu.ReturnFromSubmenu();
                }
                else
                {
                    UIController.Instance.Minimap.Show();
                    GameStateManager.Instance.SetState(GameStateManager.GameStates.Exploring);
                }
            }

            // Lerp closes a fixed share of the gap each frame; at a deltaTime of 0.016,
            // actualXOffset moves 16% of the remaining distance.
            actualXOffset = Mathf.Lerp(actualXOffset, scrollXOffset, Time.deltaTime * 10);
            actualYOffset = Mathf.Lerp(actualYOffset, scrollYOffset, Time.deltaTime * 10);

            UpdateRootPosition();

            if(openType == EOpenType.Teleporting)
            {
                if (InputController.Instance.GetKeyDownContinuous(EInputType.Down))
                {
                    // Down steps toward lower y and wraps from the first entry to the last; if the
                    // current teleporter is not in the list, IndexOf gives -1, so index becomes -2
                    // and wraps.
                    int index = teleportsVerticalSorted.IndexOf(CurrentlySelectedTeleport) - 1;
                    if (index < 0)
                    {
                        index = teleportsVerticalSorted.Count - 1;
                    }

                    SelectNewTeleport(teleportsVerticalSorted[index]);

                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
                }
                else if (InputController.Instance.GetKeyDownContinuous(EInputType.Up))
                {
                    // Up steps toward higher y, and the modulo wraps from the last entry back to
                    // index 0.
                    int index = (teleportsVerticalSorted.IndexOf(CurrentlySelectedTeleport) + 1) % teleportsVerticalSorted.Count;

                    SelectNewTeleport(teleportsVerticalSorted[index]);

                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
                }

                if (InputController.Instance.GetKeyDownContinuous(EInputType.Left))
                {
                    int index = teleportsHorizontalSorted.IndexOf(CurrentlySelectedTeleport) - 1;
                    if (index < 0)
                    {
                        index = teleportsHorizontalSorted.Count - 1;
                    }

                    SelectNewTeleport(teleportsHorizontalSorted[index]);

                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
                }
                else if (InputController.Instance.GetKeyDownContinuous(EInputType.Right))
                {
                    int index = (teleportsHorizontalSorted.IndexOf(CurrentlySelectedTeleport) + 1) % teleportsHorizontalSorted.Count;

                    SelectNewTeleport(teleportsHorizontalSorted[index]);

                    SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);
                }

                if (InputController.Instance.GetKeyDown(EInputType.Confirm))
                {
                    ConfirmTeleporting(CurrentlySelectedTeleport);
                }
            }


            // Scroll intent comes from held direction keys outside teleport mode, and from mouse
            // edge zones in every mode.
            bool left = false;
            bool right = false;
            bool top = false;
            bool bottom = false;

            if (openType != EOpenType.Teleporting)
            {
                left = InputController.Instance.GetKey(EInputType.Left);
                right = InputController.Instance.GetKey(EInputType.Right);
                top = InputController.Instance.GetKey(EInputType.Up);
                bottom = InputController.Instance.GetKey(EInputType.Down);
            }

            if (Cursor.visible)
            {
                Vector2 mousePos = Utils.CalculateRelativeMousePos();

                // 20-unit strips along each edge of a 480 by 270 area act as scroll zones while
                // the cursor is visible.
                left |= new Rect(new Vector2(0, 0), new Vector2(20, 270)).Contains(mousePos);
                right |= new Rect(new Vector2(460, 0), new Vector2(20, 270)).Contains(mousePos);
                bottom |= new Rect(new Vector2(0, 0), new Vector2(480, 20)).Contains(mousePos);
                top |= new Rect(new Vector2(0, 250), new Vector2(480, 270)).Contains(mousePos);
            }

            // Moves ScrollSpeed units per second toward the limit and refreshes the arrows, which
            // may hide as the limit is reached.
            if (left && scrollXOffset > MaxScrollLeft)
            {
                SetScrollXOffset(scrollXOffset -= Time.deltaTime * ScrollSpeed);

                UpdateArrows();
            }
            else if (right && scrollXOffset < MaxScrollRight)
            {
                SetScrollXOffset(scrollXOffset += Time.deltaTime * ScrollSpeed);

                UpdateArrows();
            }

            if (bottom && scrollYOffset > MaxScrollBottom)
            {
                SetScrollYOffset(scrollYOffset -= Time.deltaTime * ScrollSpeed);

                UpdateArrows();
            }
            else if (top && scrollYOffset < MaxScrollTop)
            {
                SetScrollYOffset(scrollYOffset += Time.deltaTime * ScrollSpeed);

                UpdateArrows();
            }
        }
    }

    void ConfirmTeleporting(TeleportSelectable teleport)
    {
        UIController.Instance.Minimap.Show();
         
        // Picking the teleporter the player already stands on plays the cancel sound and returns
        // to exploring without a scene change.
        if (teleport == StartTeleport)
        {
            SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuCancel);

            Close();

            GameStateManager.Instance.SetState(GameStateManager.GameStates.Exploring);

            return;
        }
        else
        {
            PlayerController.Instance.Follower.CancelExploreAction();

            OverlayController.Instance.StartFadeOut(Color.black, 0.2f);

            Close();

            // Loads the chosen entry's scene through GameController as a teleport, passing the
            // player's current position.
            GameController.Instance.StartSceneChange(teleport.MinimapEntry.MapData.SceneName, PlayerController.Instance.PlayerPosition, GameController.SceneChangeType.Teleport, 0.3f);
            UIController.Instance.ShowSavingSign();
        }        
    }

    /// <summary>
    /// Works only while open in teleport mode; a press confirms the teleporter under the cursor,
    /// and hovering selects it with an animation but without scrolling.
    /// </summary>
    public void ProcessMouseInput(bool isPress)
    {
        if(isOpen && GameStateManager.Instance.IsInputAllowed(GameStateManager.GameStates.IngameMenu) && openType == EOpenType.Teleporting)
        {
            foreach(TeleportSelectable t in teleportsHorizontalSorted)
            {
                if (Utils.IsMouseInside(t.transform.position, new Vector2(30, 30)))
                {
                    if (isPress)
                    {
                        ConfirmTeleporting(t);

                        return;
                    }
                    else if (t != CurrentlySelectedTeleport)
                    {
                        SelectNewTeleport(t, true, false);

                        SFXController.Instance.PlaySFX(SFXController.Instance.SFXMenuNavigate);

                        return;
                    }

                    // Hovering the already selected teleporter ends the search without replaying
                    // the sound.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Scrolling centres on the teleporter's parent, which is its tile view's position under Root.
    /// </summary>
    void SelectNewTeleport(TeleportSelectable entry, bool animate = true, bool scroll = true)
    {
        CurrentlySelectedTeleport = entry;

        selectionView.SetTarget(entry, animate);

        if(scroll)
        {
            SetScrollXOffset(entry.transform.parent.localPosition.x);
            SetScrollYOffset(entry.transform.parent.localPosition.y);
        }
    }

    void SetScrollXOffset(float offset)
    {
        scrollXOffset = Mathf.Clamp(offset, MaxScrollLeft, MaxScrollRight);
    }

    void SetScrollYOffset(float offset)
    {
        // Bottom is the lower bound and top the upper bound, matching how UpdateArrows tests them.
        scrollYOffset = Mathf.Clamp(offset, MaxScrollBottom, MaxScrollTop);
    }
}
