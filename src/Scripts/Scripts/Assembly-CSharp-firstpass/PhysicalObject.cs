/*
 * Moves a box-shaped object through 2D level geometry by casting rays from its collider's corners.
 * Move scales the velocity into a per-call delta and lets DescendSlope, HorizontalCollisions and
 * VerticalCollisions (with ClimbSlope) shorten or bend it. It then adds the delta to RealPosition
 * and zeroes each blocked velocity axis. Ray origins come from UpdateRaycastOrigins, and collision
 * flags accumulate until ResetCollisions, so both must be called before each Move. RealPosition is
 * the logical position; the transform follows it only through SetPosition, which snaps to whole
 * units. Wall-escape helpers push stuck objects up or down, or back to a known position.
 */
using System.Linq;
using UnityEngine;

public class PhysicalObject : MonoBehaviour
{
    private struct RaycastOrigins
    {
        public Vector2 topLeft, topRight;
        public Vector2 bottomLeft, bottomRight;
    }

    /// <summary>
    /// Read in Awake; every ray computation uses its size and offset.
    /// </summary>
    protected BoxCollider2D col; //box collider

    /// <summary>
    /// Rays start this far inside the collider edges and are lengthened by the same amount, so an
    /// object resting flush against a surface still gets a hit.
    /// </summary>
    const float SkinWidth = 0.01f;
    /// <summary>
    /// Six rays per side give a spacing of height/5, and four rays on the top and bottom give
    /// width/3.
    /// </summary>
    const int HorizontalRaycasts = 6;
    const int VerticalRaycasts = 4;
    const int ForegroundLayer = 3;

    /// <summary>
    /// Surfaces up to 80 degrees from horizontal can be climbed, and steeper ones stop horizontal
    /// motion. Descents follow slopes only up to 70 degrees.
    /// </summary>
    const float MaxClimbAngle = 80;
    const float MaxDescendAngle = 70;

    RaycastOrigins raycastOrigins;

    /// <summary>
    /// Per-move contact and slope state. The slope methods set below, and VerticalCollisions ORs
    /// into it, so it persists until ResetCollisions.
    /// </summary>
    PlayerPhysics.CollisionInfo collisions;

    /// <summary>
    /// The delta before any slope adjustment, used to undo a descent when a climbable slope is met.
    /// </summary>
    Vector2 moveDeltaOld;

    #region Getters and Setters
    public LayerMask CollisionMask { get; set; }

    public PlayerPhysics.CollisionInfo Collisions
    {
        get { return this.collisions; }
        set { this.collisions = value; }
    }

    public BoxCollider2D Collider
    {
        get { return this.col; }
    }

    /// <summary>
    /// The unrounded logical position; Move changes only this.
    /// </summary>
    public Vector3 RealPosition { get; set; }

    #endregion

    #region Unity Methods
    protected void Awake()
    {
        this.col = this.GetComponent<BoxCollider2D>();

    }
    protected void Start()
    {
        // A zero mask means unset, so the player's physics mask is used.
        if (this.CollisionMask == 0)
        {
            this.CollisionMask = PlayerController.Instance.Physics.CollisionMask;
        }
    }

    #endregion

    #region Public Methods
    public void Move(ref Vector2 velocity, float deltaTime, Vector2 velocityModifier)
    {
        // Only the player is affected: water scales the whole delta by 0.6, and riding scales the
        // horizontal part by 1.25. For example, velocity (100, 0) at deltaTime 0.02 in water gives
        // 1.2, and riding raises that to 1.5.
        float sumSpeedModifier = 1;
        float sumMoveModifier = 1;
        if (this.GetComponent<PlayerController>() != null)
        {
            sumSpeedModifier = PlayerController.Instance.CurrentWater != null ? .6f : 1;
            sumMoveModifier *= PlayerController.Instance.Physics.IsRiding ? 1.25f : 1f;
        }

        Vector2 moveDelta = (velocity + velocityModifier) * deltaTime * sumSpeedModifier;
        moveDelta.x *= sumMoveModifier;

        //set the old velocity to use in slope computations
        this.collisions.velocityOld = velocity;
        this.moveDeltaOld = moveDelta;

        // Descent runs first so that a downhill step is bent onto the slope before the horizontal
        // rays run. The horizontal pass precedes the vertical one because the vertical rays are
        // cast from the horizontally shifted position.
        if (moveDelta.y < 0)
            this.DescendSlope(ref moveDelta);

        if (moveDelta.x != 0)
            this.HorizontalCollisions(ref moveDelta);

        if (moveDelta.y != 0)
            this.VerticalCollisions(ref moveDelta);

        // Only RealPosition moves; the transform is not touched here.
        this.RealPosition += new Vector3(moveDelta.x, moveDelta.y, 0);

        //reset velocity when collisions occur
        if (this.Collisions.below || this.Collisions.above)
            velocity.y = 0;
        if (this.Collisions.right || this.Collisions.left)
            velocity.x = 0;
    }

    public void ResetCollisions()
    {
        this.collisions.Reset();
    }

    public void SetPosition(Vector3 pos)
    {
        // Rounds x and y to whole units before storing them. The player's transform additionally
        // gets its physics visual offset.
        pos.x = Mathf.RoundToInt(pos.x);
        pos.y = Mathf.RoundToInt(pos.y);

        this.RealPosition = pos;

        if (this.GetComponent<PlayerController>() != null)
            this.transform.position = pos + this.GetComponent<PlayerController>().Physics.GetVisualOffset();
        else
            this.transform.position = pos;
    }

    #region Wall Checking

    public void HandleOutsideScreen()
    {
        // Falling below y = 0 sends the object to the MapSettings position.
        if (this.RealPosition.y < 0)
        {
            this.PositionPlayerAtMapSettings();
        }
    }

    /// <summary>
    /// Checks if the player is stuck in a wall
    /// and prevents them from leaving the world
    /// </summary>
    public void HandleInsideWalls()
    {
        // This first test skips the raycast checks, but each candidate below is tested with them,
        // so a candidate must also be clear straight up and down from its centre.
        if (this.IsInsideWall(false))
        {
            //try moving the player up, then down, after 12 tries each its probably not fixable
            Vector3 oldPosition = this.RealPosition;
            // Tries offsets 0, 5, ..., 55 upward, then the same offsets downward, and takes the
            // first free candidate. Offset 0 is the original position tested with the stricter
            // check.
            for (int i = 0; i < 12; ++i)
            {
                this.RealPosition = oldPosition + Vector3.up * 5 * i;

                if (!this.IsInsideWall(true))
                {
                    this.SetPosition(this.RealPosition);
                    return;
                }
            }

            for (int i = 0; i < 12; ++i)
            {
                this.RealPosition = oldPosition + Vector3.down * 5 * i;

                if (!this.IsInsideWall(true))
                {
                    this.SetPosition(this.RealPosition);
                    return;
                }
            }

            //can't be fixed by moving, so we move back to a known position
            if (this.GetComponent<Monster>() != null)
            {
                // A monster goes to one unit above its CombatPos; anything else gets its old
                // position back and is then sent to MapSettings.
                this.SetPosition(this.GetComponent<Monster>().CombatPos + Vector3.up);
            }
            else
            {
                this.RealPosition = oldPosition;
                this.PositionPlayerAtMapSettings();
            }
        }
    }

    public void PositionPlayerAtMapSettings()
    {
        // Does nothing when no object is tagged MapSettings; z is forced to 0.
        GameObject mapSettingsGO = GameObject.FindWithTag("MapSettings");
        if (mapSettingsGO != null)
        {
            MapSettings mapSettings = mapSettingsGO.GetComponent<MapSettings>();
            this.SetPosition(mapSettings.transform.position.VectorChangeZ(0));
        }
    }

    private bool IsInsideWall(bool doColliderChecks)
    {
        // With no map loaded, nothing counts as inside a wall.
        if (CameraController.Instance.Map == null)
            return false;

        // Tests the collider centre and four points just inside its edge midpoints.
        Vector3 position = this.RealPosition + new Vector3(this.Collider.offset.x, this.Collider.offset.y, 0);

        Vector3 TopPt = position + Vector3.up * (this.Collider.size.y / 2 - PhysicalObject.SkinWidth);
        Vector3 BottomPt = position + Vector3.down * (this.Collider.size.y / 2 - PhysicalObject.SkinWidth);
        Vector3 RightPt = position + Vector3.right * (this.Collider.size.x / 2 - PhysicalObject.SkinWidth);
        Vector3 LeftPt = position + Vector3.left * (this.Collider.size.x / 2 - PhysicalObject.SkinWidth);

        // All five points must be inside, so partly overlapping a wall does not count here.
        if (position.IsInsideWall() && TopPt.IsInsideWall() && BottomPt.IsInsideWall() && RightPt.IsInsideWall() && LeftPt.IsInsideWall())
            return true; //entire thing is inside a wall

        // check if it is inside an explorationblocker
        Collider2D wall = Physics2D.OverlapPoint(position, this.CollisionMask);
        // An ExplorationBlocker collider at the centre counts as inside, whatever doColliderChecks
        // is.
        if (wall != null && wall.GetComponent<ExplorationBlocker>() != null)
            return true;

        if (!doColliderChecks)
            return false;

        // Rays from the centre to just inside the top and bottom edges catch geometry crossing the
        // collider vertically.
        RaycastHit2D topWall = Physics2D.Raycast(position, Vector2.up, this.Collider.size.y / 2 - PhysicalObject.SkinWidth, this.CollisionMask);
        RaycastHit2D bottomWall = Physics2D.Raycast(position, Vector2.down, this.Collider.size.y / 2 - PhysicalObject.SkinWidth, this.CollisionMask);

        return topWall || bottomWall;
    }

    #endregion

    public void UpdateRaycastOrigins()
    {
        // Corners are inset by SkinWidth and shifted by the collider's vertical offset only; the
        // horizontal offset is not used here.
        this.raycastOrigins.bottomLeft = new Vector2(this.RealPosition.x - this.col.size.x / 2 + PhysicalObject.SkinWidth, this.RealPosition.y - this.col.size.y / 2 + PhysicalObject.SkinWidth + this.col.offset.y);
        this.raycastOrigins.bottomRight = new Vector2(this.RealPosition.x + this.col.size.x / 2 - PhysicalObject.SkinWidth, this.RealPosition.y - this.col.size.y / 2 + PhysicalObject.SkinWidth + this.col.offset.y);
        this.raycastOrigins.topLeft = new Vector2(this.RealPosition.x - this.col.size.x / 2 + PhysicalObject.SkinWidth, this.RealPosition.y + this.col.size.y / 2 - PhysicalObject.SkinWidth + this.col.offset.y);
        this.raycastOrigins.topRight = new Vector2(this.RealPosition.x + this.col.size.x / 2 - PhysicalObject.SkinWidth, this.RealPosition.y + this.col.size.y / 2 - PhysicalObject.SkinWidth + this.col.offset.y);
    }
    #endregion Public Methods

    #region Collision Methods

    private void HorizontalCollisions(ref Vector2 moveDelta)
    {
        float directionX = Mathf.Sign(moveDelta.x);
        float rayLength = Mathf.Abs(moveDelta.x) + PhysicalObject.SkinWidth;

        // For a collider 16 units tall, the inset corners are 15.98 apart, so the six rays are
        // about 3.2 units apart, starting from the bottom corner.
        float RaySpacing = (this.raycastOrigins.topLeft.y - this.raycastOrigins.bottomLeft.y) / (PhysicalObject.HorizontalRaycasts - 1);

        for (int i = 0; i < PhysicalObject.HorizontalRaycasts; ++i)
        {
            Vector2 rayOrigin = (directionX == -1 ? this.raycastOrigins.bottomLeft : this.raycastOrigins.bottomRight);
            rayOrigin += Vector2.up * (RaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, this.CollisionMask);

            Debug.DrawRay(rayOrigin, Vector2.right * directionX * rayLength, Color.red); //draw the ray

            if (hit)
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                // Only the lowest ray may start a climb.
                if (i == 0 && slopeAngle <= PhysicalObject.MaxClimbAngle)
                {
                    // If a descent was in progress, its bent delta is replaced with the original
                    // so the climb starts from unmodified motion.
                    if (this.collisions.descendingSlope)
                    {
                        this.collisions.descendingSlope = false;
                        moveDelta = this.moveDeltaOld;
                    }

                    // When a new slope starts ahead, the gap to it is removed before climbing and
                    // added back afterward, so only the distance left after reaching the slope is
                    // turned into climb.
                    float distanceToSlopeStart = 0;

                    if (slopeAngle != this.collisions.slopeAngleOld)
                    {
                        distanceToSlopeStart = hit.distance - PhysicalObject.SkinWidth;
                        moveDelta.x -= distanceToSlopeStart * directionX;
                    }

                    this.ClimbSlope(ref moveDelta, slopeAngle, distanceToSlopeStart);
                    moveDelta.x += distanceToSlopeStart * directionX;
                }

                // A hit that is not a climbable slope stops the object at the surface. Shortening
                // rayLength makes later rays react only to nearer obstacles. While climbing into a
                // wall, y is recomputed from the shortened x so the object stays on the slope.
                if (!this.collisions.climbingSlope || slopeAngle > PhysicalObject.MaxClimbAngle)
                {
                    moveDelta.x = (hit.distance - PhysicalObject.SkinWidth) * directionX;
                    rayLength = hit.distance;

                    if (this.collisions.climbingSlope)
                        moveDelta.y = Mathf.Tan(this.collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveDelta.x);

                    this.collisions.left = directionX == -1;
                    this.collisions.right = directionX == 1;
                }
            }
        }
    }

    private void VerticalCollisions(ref Vector2 moveDelta)
    {
        float directionY = Mathf.Sign(moveDelta.y);
        float rayLength = Mathf.Abs(moveDelta.y) + PhysicalObject.SkinWidth;
        // Rays start at the bottom-right or top-right corner and step left by RaySpacing. Each is
        // shifted by moveDelta.x so it is cast from where the horizontal pass left the object.
        float RaySpacing = (this.raycastOrigins.bottomRight.x - this.raycastOrigins.bottomLeft.x) / (PhysicalObject.VerticalRaycasts - 1);

        for (int i = 0; i < PhysicalObject.VerticalRaycasts; ++i)
        {
            Vector2 rayOrigin;
            rayOrigin = (directionY == -1 ? this.raycastOrigins.bottomRight : this.raycastOrigins.topRight);
            rayOrigin += Vector2.left * (RaySpacing * i - moveDelta.x);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, this.CollisionMask);

            Debug.DrawRay(rayOrigin, Vector2.up * directionY * rayLength, Color.red, 20, false);

            if (hit)
            {
                // Clamps y to the hit; on a slope, x is rescaled so the position stays on the
                // slope line.
                moveDelta.y = (hit.distance - PhysicalObject.SkinWidth) * directionY;
                rayLength = hit.distance;

                if (this.collisions.climbingSlope)
                {
                    moveDelta.x = moveDelta.y / Mathf.Tan(this.collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(moveDelta.x);
                }

                // below accumulates with |=, while above is overwritten by each hitting ray.
                this.collisions.below |= directionY == -1;
                this.collisions.above = directionY == 1;
            }
        }

        // While climbing, one more horizontal ray at the new height checks whether the slope angle
        // changes within this move. If it does, x stops at the new slope, and its angle is
        // recorded.
        if (this.collisions.climbingSlope)
        {
            float directionX = Mathf.Sign(moveDelta.x);
            rayLength = Mathf.Abs(moveDelta.x) + PhysicalObject.SkinWidth;
            Vector2 rayOrigin = ((directionX == -1) ? this.raycastOrigins.bottomLeft : this.raycastOrigins.bottomRight) + Vector2.up * moveDelta.y;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, this.CollisionMask);

            if (hit)
            {
                float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (slopeAngle != this.collisions.slopeAngle)
                {
                    moveDelta.x = (hit.distance - PhysicalObject.SkinWidth) * directionX;
                    this.collisions.slopeAngle = slopeAngle;
                }
            }
        }
    }

    public RaycastHit2D CheckGroundCollision()
    {
        this.UpdateRaycastOrigins();

        // The ray starts 16 units above the bottom-edge midpoint and is 16 units long, so it
        // reaches exactly down to the inset bottom edge.
        float yOffset = 16;
        Vector2 rayOrigin = (this.raycastOrigins.bottomRight + this.raycastOrigins.bottomLeft) / 2;
        rayOrigin.y += yOffset;

        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, yOffset, this.CollisionMask);
        return hit;
    }

    #endregion Collision Methods

    #region Slope Methods

    private void ClimbSlope(ref Vector2 moveDelta, float slopeAngle, float distanceToSlopeStart)
    {
        //the distance to move along the slope
        float distanceToSlopeEnd = Mathf.Abs(moveDelta.x);

        float climbDeltaY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * distanceToSlopeEnd; //will give positive number
       
        float directionX = Mathf.Sign(moveDelta.x);

        // Applies only when the object is not already rising faster than the slope, so a jump
        // keeps its own y. Movement is treated as distance along the slope: at 30 degrees with |x|
        // = 2, y becomes 1 and x about 1.73.
        if (moveDelta.y <= climbDeltaY)
        {
            moveDelta.y = climbDeltaY;
            moveDelta.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * distanceToSlopeEnd * Mathf.Sign(moveDelta.x);

            this.collisions.below = true;
            this.collisions.climbingSlope = true;
            this.collisions.slopeAngle = slopeAngle;

            //make raycast from point where slope angle changed to see if distance to slope has changed
            //this is to handle seams in between steep slopes
            Vector2 rayOrigin = ((directionX == 1) ? this.raycastOrigins.bottomRight : this.raycastOrigins.bottomLeft) + moveDelta + Vector2.right * distanceToSlopeStart * directionX;

            // The seam ray is cast down from the corner's new position; if it finds a different
            // angle, y drops by the gap so the object stays on the lower surface.
            float rayLength = Mathf.Abs(moveDelta.y) + PhysicalObject.SkinWidth;
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.down, rayLength, this.CollisionMask);

            if (hit)
            {
                float newSlopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (newSlopeAngle != this.collisions.slopeAngle)
                {
                    moveDelta.y -= hit.distance - PhysicalObject.SkinWidth;
                }
            }
        }
    }

    private void DescendSlope(ref Vector2 moveDelta)
    {

        float directionX = Mathf.Sign(moveDelta.x);
        // Moving left uses the bottom-right corner and moving right uses the bottom-left, so the
        // ray comes from the rear corner.
        Vector2 rayOrigin = (directionX == -1) ? this.raycastOrigins.bottomRight : this.raycastOrigins.bottomLeft;

        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, -Vector2.up, float.PositiveInfinity, this.CollisionMask);
        if (hit)
        {
            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
            // The slope must be non-flat, at most 70 degrees, and have a normal whose x sign
            // matches the direction of motion.
            if (slopeAngle != 0 && slopeAngle <= PhysicalObject.MaxDescendAngle && Mathf.Sign(hit.normal.x) == directionX)
            {
                // The object follows the slope only if the surface is within the drop it will
                // cover horizontally: at 45 degrees with |x| = 2, the gap must be at most 2 units.
                // Then x becomes about 1.41, and y falls by a further 1.41.
                if (hit.distance - PhysicalObject.SkinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(moveDelta.x))
                {
                    float distanceToSlopeEnd = Mathf.Abs(moveDelta.x);
                    float descendingDeltaY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * distanceToSlopeEnd;

                    moveDelta.x = (Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * distanceToSlopeEnd) * Mathf.Sign(moveDelta.x);
                    
                    moveDelta.y -= descendingDeltaY;

                    this.collisions.slopeAngle = slopeAngle;
                    this.collisions.descendingSlope = true;
                    this.collisions.below = true;
                }
            }
        }
    }
    #endregion Slope Methods
}
