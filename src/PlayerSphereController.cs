/*
 * Rolls a sphere one grid cell per arrow-key move, separately from PlayerManager's swipe loop.
 * Update starts a move only while idle, calling Reset and then CalculateMovement to pick a
 * one-cell target. Move then eases the sphere there each frame, removes the path tiles it leaves,
 * and records its cell in the LevelManager. Reaching a finish tile whose ID matches finishID marks
 * it a winner, and it is destroyed once it stops.
 */
using UnityEngine;

// Sphere controller script - not using movement system
public class PlayerSphereController : MonoBehaviour
{
    //Target Quaternion and pseudo position attributes
    private Quaternion targetQuaternion;
    private Quaternion childTarget;

    private Vector3 targetPostion;
    private float targetY;
    private Vector3 xzPosition;
    private Vector3 startingPos;
    private Vector3 pivotCorner;
    private Vector2 direction;

    public PlayerManager playerManager;

    public bool isMoving;
    public bool stopMoving;

    /// <summary>
    /// Scales the horizontal speed: 1 for a normal move, 0 after a blocked one.
    /// </summary>
    private float spaces;
    private bool winner;
    private Vector3 previousFrame;

    public int finishID;
    public bool moveMade;
    void Start()
    {
        playerManager = GetComponentInParent<PlayerManager>();
        previousFrame = transform.position;
    }
    //Rolls by the arrow keys: a held key starts a move, which runs until the sphere arrives
    void Update()
    {
        if (!isMoving && (Input.GetButton("Horizontal") || Input.GetButton("Vertical")))
        {
            // Reset must run before CalculateMovement so that a blocked move's zero speed and
            // moveMade flag don't carry over into the next move.
            Reset();
            CalculateMovement();
            isMoving = true;
        }
        Move();
    }
    public void Reset()
    {
        spaces = 1;
        moveMade = false;
    }
    public bool CalculateMovement()
    {

        if (!isMoving)
        {
            targetPostion = transform.position;
            startingPos = transform.position;

            if (Input.GetButton("Horizontal"))
            {
                direction = new Vector2(Input.GetAxisRaw("Horizontal"), 0);
                targetQuaternion = transform.rotation * Quaternion.Euler(0f, 0f, 90f * -direction.x);
                targetPostion = transform.position + Vector3.right * direction.x;
            }
            else if (Input.GetButton("Vertical"))
            {
                direction = new Vector2(0, Input.GetAxisRaw("Vertical"));
                targetQuaternion = transform.localRotation * Quaternion.Euler(90f * direction.y, 0f, 0f);
                targetPostion = transform.position + Vector3.forward * direction.y;
            }
            //Catches colliding with the occupied tiles
            if (playerManager.level.CheckCollision(targetPostion))
            {
                // Blocked by an Obstacle tile, the target steps back to the start cell and spaces
                // drops from 1 to 0, so Move makes no horizontal progress and the sphere stays in
                // place.
                targetPostion -= direction.x == 0 ? Vector3.forward * direction.y : Vector3.right * direction.x;
                spaces--;
                moveMade = true;

            }else if(playerManager.level.CheckFinish(targetPostion,finishID))
            {
                winner = true;
            }
            
        }
        
        return moveMade;
    }
    public void Move()
    {
        if (isMoving)
        {
            if (transform.position.y >= 0.315f)
            {
                targetY = 0;
            }
            xzPosition = transform.position;
            xzPosition.y = 0;
            // With smooth at its default 50 and spaces at 1, the step is 50/90 ≈ 0.56 units per
            // second, so one cell takes about 1.8 seconds.
            xzPosition = Vector3.MoveTowards(xzPosition, targetPostion, playerManager.smooth * Time.deltaTime/90f*spaces);
            
            float yPos;

            yPos = Mathf.MoveTowards(transform.position.y, targetY, playerManager.smooth * Time.deltaTime / 90f);
            transform.position = new Vector3(xzPosition.x, yPos, xzPosition.z);

            //Checks for level ending
            if (playerManager.level.CheckEmpty(transform.position))
            {
                print("End Game");
            }

            //Determines if a finish tile was hit
            if(playerManager.level.CheckFinish(transform.position, finishID))
            {
                winner = true;
            }
            //Removes the passed through tile
            if (transform.position.x != targetPostion.x || transform.position.z != targetPostion.z)
            {
                // Casting truncates. Moving left from x=3.0, the first frame at 2.99 changes the
                // cell to 2 and removes tile 3 at once. Moving right, the cell index only changes
                // at 4.0, which is the target itself.
                if ((int)transform.position.x != (int)previousFrame.x || (int)transform.position.z != (int)previousFrame.z)
                {
                    playerManager.level.RemoveTile((int)previousFrame.x, (int)previousFrame.z);
                }
            }

            //to do when at the position
            if (xzPosition == targetPostion)
            {
                isMoving = false;
                // This is why a positive move removes the tile it left here, on arrival, while a
                // negative move has already removed it. A blocked move (spaces 0) removes nothing.
                if (direction.x == 1 || direction.y == 1)
                {
                    if (spaces > 0)
                        playerManager.level.RemoveTile((int)previousFrame.x, (int)previousFrame.z);
                }
                // SetOccupied clears the occupant at the current cell and records the sphere at
                // the target cell.
                playerManager.level.SetOccupied(targetPostion, gameObject);
            }
            previousFrame = transform.position;
        }
        // winner may be set in CalculateMovement before the sphere moves, but destruction waits
        // until the roll has finished.
        if (winner && !isMoving)
        {
            Destroy(gameObject);
        }
    }
}
