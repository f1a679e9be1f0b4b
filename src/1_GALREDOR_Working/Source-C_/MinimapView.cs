/*
 * Renders a Width by Height grid of minimap cells centred on the player, plus a key counter, and
 * slides the grid in and out from the right. Start builds the cells from the prefab once. Update
 * computes the player's overall map position and, only when it changes, hides every cell and
 * redraws the explored tiles of outdoor entries near the player. ResetPlayerPosition restores the
 * sentinel so that the next Update redraws unless the player is at that exact spot. UpdateKeys
 * shows the key count for the current scene's area.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapView : MonoBehaviour
{
    public tk2dTiledSprite Background;
    public tk2dTiledSprite PlayerDot;

    public tk2dTextMesh KeyAmount;

    public MinimapTileView TilePrefab;

    public int Width = 9;
    public int Height = 7;
    public Vector2 TileSize = new Vector2(8, 8);

    protected List<MinimapTileView> tiles;
    /// <summary>
    /// Sentinel value: the first Update redraws unless the player is at exactly (1000,1000).
    /// </summary>
    protected Vector2 playerPosition = new Vector2(1000, 1000);

    protected Vector3 initialPosition;

    public void ResetPlayerPosition()
    {
        playerPosition = new Vector2(1000f, 1000f);
    }

    // Use this for initialization
    void Start()
    {
        initialPosition = transform.localPosition;
        // The background is one unit larger than the grid on each axis: 9x7 cells of 8 units give
        // 73x57.
        Background.dimensions = new Vector2(Width * TileSize.x + 1, Height * TileSize.y + 1);
        tiles = new List<MinimapTileView>();

        for (int i = 0; i < Height; ++i)
        {
            for (int j = 0; j < Width; ++j)
            {
                GameObject tileGO = (GameObject)Instantiate(TilePrefab.gameObject);
                MinimapTileView tile = tileGO.GetComponent<MinimapTileView>();
                tileGO.transform.SetParent(transform, false);

                Vector3 pos;
                // Integer division centres the grid: with Width 9, columns 0..8 become -4..4,
                // which times 8 gives -32..32.
                pos.x = (j - (Width / 2)) * TileSize.x;
                pos.y = (i - (Height / 2)) * TileSize.y;
                pos.z = -0.1f;
                tileGO.transform.localPosition = pos;

                // Cells are added row by row, the layout that GetIndex assumes.
                tiles.Add(tile);
            }
        }

        ColorTween.StartTween(PlayerDot.gameObject, new Color(0.5f, 0.5f, 0.5f, 0.25f), new Color(0.5f, 0.5f, 0.5f, 0.75f), 1f, ColorTween.Type.PulseEndless, 0f, false);

        if (GameController.Instance.GameState.State.IsState(GameStateManager.GameStates.MainMenu))
        {
            transform.position = initialPosition + Vector3.right * 150f;
        }
    }

    public void Hide(bool animate = true)
    {
        if (animate)
        {
            // The hidden position is 150 units right of the initial one, and Show tweens back from
            // there.
            PositionTween.StartTween(gameObject, initialPosition, initialPosition + Vector3.right * 150f, 0.2f);
        }
        else
        {
            transform.localPosition = initialPosition + Vector3.right * 150f;
        }
    }

    public void Show()
    {
        PositionTween.StartTween(gameObject, initialPosition + Vector3.right * 150f, initialPosition, 0.2f);
    }

    /// <summary>
    /// Turns an offset from the centre into a list index. With a 9x7 grid, (0,0) becomes (4,3),
    /// giving index 3*9+4 = 31, the centre cell. Offsets must lie within ±Width/2 and ±Height/2.
    /// </summary>
    protected int GetIndex(int x, int y)
    {
        x += Width / 2;
        y += Height / 2;

        return y * Width + x;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameController.Instance == null)
            return;

        var minimap = PlayerController.Instance.Minimap;

        if (minimap.CurrentEntry == null)
            return;

        // The position inside the current entry plus the entry's own position gives the player's
        // overall map coordinate.
        Vector2 pos = minimap.PlayerPosition + minimap.CurrentEntry.Position;
        if (playerPosition != pos)
        {
            playerPosition = pos;

            foreach (MinimapTileView tile in tiles)
            {
                tile.gameObject.SetActive(false);
            }

            foreach (MinimapEntry entry in minimap.Entries)
            {
                // Coarse rejection of entries whose rectangle lies outside the window around the
                // player; indoor maps are never drawn.
                if (entry.Position.x + entry.MapData.Size.x < playerPosition.x - Width / 2)
                    continue;
                if (entry.Position.x > playerPosition.x + Width / 2)
                    continue;
                if (entry.Position.y + entry.MapData.Size.y < playerPosition.y - Height / 2)
                    continue;
                if (entry.Position.y > playerPosition.y + Height / 2)
                    continue;
                if (entry.MapData.IsIndoor)
                    continue;

                for (int i = 0; i < entry.MapData.Size.x; ++i)
                {
                    // sx and sy are the tile's offset from the player in cells. Clipping them to
                    // the half sizes keeps GetIndex in range.
                    int sx = (int)entry.Position.x + i - (int)playerPosition.x;
                    if (sx < -Width / 2 || sx > Width / 2)
                        continue;

                    for (int j = 0; j < entry.MapData.Size.y; ++j)
                    {
                        int sy = (int)entry.Position.y + j - (int)playerPosition.y;
                        if (sy < -Height / 2 || sy > Height / 2)
                            continue;

                        MinimapTileView tile = tiles[GetIndex(sx, sy)];
                        // Unexplored tiles stay hidden because every cell was deactivated above.
                        if (entry.IsExplored(i, j))
                        {
                            tile.DisplayTile(entry, i, j);
                        }
                    }
                }
            }
        }
    }

    public void UpdateKeys()
    {
        // Requires an object tagged MapSettings in the scene. Shows 0 when the inventory holds no
        // key for that area.
        var mapSettings = GameObject.FindWithTag("MapSettings").GetComponent<MapSettings>();

        InventoryItem item = PlayerController.Instance.Inventory.GetKey(mapSettings.MapData.MapArea);

        if (item != null)
        {
            KeyAmount.text = item.Quantity.ToString();
        }
        else
        {
            KeyAmount.text = "0";
        }
    }
}
