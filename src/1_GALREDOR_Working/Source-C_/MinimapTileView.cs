/*
 * Draws one minimap cell for a given tile of a map entry. It shows or hides the teleporter marker,
 * insets the inner fill on the map's outer sides to leave a border, and shows the door sprites of
 * visible doors on that tile. It also tints every part from the area's minimap colour and shows an
 * icon if one lies on the tile. DisplayTile activates the object itself, so a caller can hide all
 * cells and then redraw only the ones it wants.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinimapTileView : MonoBehaviour
{
    public tk2dTiledSprite Background;
    public tk2dTiledSprite InnerSprite;
    public GameObject Teleporter;
    public tk2dSprite Icon;
    public List<tk2dTiledSprite> Doors;

    public void DisplayTile(MinimapEntry entry, int posX, int posY)
    {
        gameObject.SetActive(true);

        Vector2 size = Background.dimensions;
        // The inner sprite is anchored at the background's bottom-left corner, slightly in front
        // on z.
        Vector3 localPos = new Vector3(-size.x / 2.0f, -size.y / 2.0f, -0.1f);

        if (entry.MapData.HasTeleporter && entry.MapData.TeleporterPos.x == posX && entry.MapData.TeleporterPos.y == posY)
        {
            Teleporter.SetActive(true);
        }
        else
        {
            Teleporter.SetActive(false);
        }

        // On the map's outer sides the fill is inset by one unit, leaving background colour
        // visible as an edge. In an 8-wide cell at x 0, the fill starts 1 unit right and is 7
        // wide; if the map is one tile wide, that tile is also the last column and the width drops
        // to 6.
        if (posX == 0)
        {
            localPos.x++;
            size.x -= 1f;
        }
        if (posY == 0)
        {
            localPos.y++;
            size.y -= 1f;
        }
        if (posX == entry.MapData.Size.x - 1)
        {
            size.x -= 1f;
        }
        if (posY == entry.MapData.Size.y - 1)
        {
            size.y -= 1f;
        }

        InnerSprite.transform.localPosition = localPos;
        InnerSprite.dimensions = size;

        // Cells are reused for different tiles, so every door is hidden before the matching ones
        // are shown.
        foreach (tk2dTiledSprite door in Doors)
        {
            door.gameObject.SetActive(false);
        }

        foreach (DoorEntry door in entry.MapData.Doors)
        {
            if (!door.Invisible && door.Position.x == posX && door.Position.y == posY)
            {
                // Doors is indexed by the door's Direction value, so its order must match that
                // enum.
                Doors[(int)door.Direction].gameObject.SetActive(true);
            }
        }

        Color minimapColor = entry.MapArea.MinimapColor;
        // The fill and the doors use the area colour at half brightness. This Color constructor
        // sets alpha to 1.
        Color innerColor = new Color(minimapColor.r * 0.5f, minimapColor.g * 0.5f, minimapColor.b * 0.5f);

        Background.color = minimapColor;
        InnerSprite.color = innerColor;

        foreach (tk2dTiledSprite door in Doors)
        {
            door.color = innerColor;
        }

        bool iconSet = false;

        foreach (MapIconData iconData in entry.MapData.MapIcons)
        {
            // If several icons share the tile, the last one in the list is shown.
            if (iconData.Offset.x == posX && iconData.Offset.y == posY)
            {
                Icon.color = minimapColor;
                Icon.SetSprite(iconData.IconName);

                Icon.gameObject.SetActive(true);
                iconSet = true;
            }
        }

        if (!iconSet)
        {
            Icon.gameObject.SetActive(false);
        }

        // Depth comes from the area's ZOffset; x and y are kept.
        transform.localPosition = transform.localPosition.VectorChangeZ(-0.1f + entry.MapArea.ZOffset);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
