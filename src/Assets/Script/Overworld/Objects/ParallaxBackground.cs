/*
 * Places a tiled background against the main camera to produce parallax, wrapped so the tile
 * repeats endlessly. Start finds the tiled sprite and the camera and records the tile size. Each
 * Update advances the auto-scroll, scales the camera position, and subtracts the offsets. It then
 * wraps the result into half a tile on either side and positions the object at the camera minus
 * that result, truncated to whole units. Without a GameController, cam stays null and Update does
 * nothing.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
    
    /// <summary>
    /// Uniform factor. It is used only while seperatedScrollMultiplicator is exactly (1, 1).
    /// </summary>
    [SerializeField]
    private float scrollMultiplicator = 0.5f;

    [SerializeField]
    private Vector2 offset = Vector2.zero;

    [SerializeField]
    private bool repeatHorizontal = true;

    [SerializeField]
    private bool repeatVertical = true;

    /// <summary>
    /// Multiplied by 480 on x and 320 on y, then subtracted from the camera position before
    /// scaling.
    /// </summary>
    [SerializeField]
    private Vector2 screenOffset = Vector2.zero;

    [SerializeField]
    private Vector2 seperatedScrollMultiplicator = Vector2.one;

    [SerializeField]
    private Vector2 autoScroll = Vector2.zero;

    protected tk2dTiledSprite sprite;
    protected tk2dCamera cam;

    /// <summary>
    /// Tile size in whole units, taken from the untrimmed sprite bounds. It stays 0 when there is
    /// no tk2dTiledSprite.
    /// </summary>
    protected int bgWidth;
    protected int bgHeight;
    /// <summary>
    /// Accumulated auto-scroll. Negative components are lifted by one tile size each frame.
    /// </summary>
    protected Vector2 scrollOffset;

    protected float originalZOffset;

    void Start()
    {
        if( GameController.Instance == null )
        {
            return;
        }
        
        sprite = GetComponent<tk2dTiledSprite>();
        cam = GameController.Instance.Camera.gameObject.GetComponent<tk2dCamera>();

        if( sprite != null )
        {
            bgWidth = (int)sprite.GetUntrimmedBounds().size.x;
            bgHeight = (int)sprite.GetUntrimmedBounds().size.y;
        }

        originalZOffset = transform.localPosition.z;
    }

    void Update()
    {
        if( cam == null )
        {
            return;
        }
        scrollOffset += autoScroll * Time.deltaTime;
        
        if( scrollOffset.x < 0 )
            scrollOffset.x += bgWidth;
        if( scrollOffset.y < 0 )
            scrollOffset.y += bgHeight;

        
        Vector3 camPos = cam.transform.position;
        Vector3 localCamPos = camPos + new Vector3(
            -screenOffset.x * 480,
            -screenOffset.y * 320,
            0.0f );
        // The per-axis multiplier replaces the uniform one as soon as either component differs
        // from 1.
        if( seperatedScrollMultiplicator != Vector2.one )
        {
            localCamPos.x *= seperatedScrollMultiplicator.x;
            localCamPos.y *= seperatedScrollMultiplicator.y;
        }
        else
        {
            localCamPos *= scrollMultiplicator;
        }
        
        Vector3 newPos = localCamPos - new Vector3( offset.x + scrollOffset.x, offset.y + scrollOffset.y, 0 );
        
        if( repeatHorizontal )
        {
            // Example: bgWidth 256 and newPos.x -300 give modX = -300 + 128 = -172. The loop
            // raises that to 84, 84 % 256 is 84, and subtracting 128 gives -44. The result always
            // lies in [-128, 128).
            float modX = (int)newPos.x + bgWidth / 2;
            while( modX < 0 )
                modX += bgWidth;
            newPos.x = (modX % bgWidth) - bgWidth / 2;
        }
        
        if( repeatVertical )
        {
            float modY = (int)newPos.y + bgHeight / 2;
            while( modY < 0 )
                modY += bgHeight;
            newPos.y = (modY % bgHeight) - bgHeight / 2;
        }
        
        
        // Subtracting the wrapped offset keeps the background within half a tile of the camera.
        // Truncating to integers keeps it on whole units, and the object's own z is preserved.
        Vector3 newPosition = camPos - newPos;
        newPosition.x = (int)newPosition.x;
        newPosition.y = (int)newPosition.y;
        newPosition.z = transform.position.z;
        transform.position = newPosition;
    }
}
