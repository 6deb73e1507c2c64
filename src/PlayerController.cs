using UnityEngine;

// Player cube script
public class PlayerController : MonoBehaviour
{
    //level target quaternion and a player special cube prefab
    private Quaternion targetQuaternion;
    private Quaternion childTarget;

    //local positions
    public Vector3 targetPostion;
    private float targetY;
    private Vector3 xzPosition;
    private Vector3 startingPos;
    private Vector3 pivotCorner;

    //External objects and bools
    public PlayerManager playerManager;
    public bool calculatedMove;
    public bool singleCheck;
    public bool isMoving;
    private Vector3 previousFrame;
    public bool SingleMove;

    //Level completion variables
    public int finishID;
    public bool finished;
    public float finishFillRate;
    public float finishFillSpeed;
    public float finishFillMax;
    public Material finishMat;
    public bool canRemoveTiles;
    public bool DestroyFlag;

    //movement variables
    private float speed;
    private float dir;
    private bool horiztonal;
    bool firstpass;

    void Start()
    {
        playerManager = GetComponentInParent<PlayerManager>();
        previousFrame = transform.position;
        targetPostion = startingPos = transform.position;
        // Reading .material creates a per-object copy, so changing the fill value affects only
        // this cube.
        finishMat = GetComponent<MeshRenderer>().material;
    }

    //Resets the movement calculations of this piece, currently does nothing
    public void ResetCalculations()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(SingleMove)
        {
            gameObject.GetComponent<MeshRenderer>().material = finishMat;
        }
        if(DestroyFlag)
        {
            // The dissolve runs until the fill passes finishFillMax, and then the cube is
            // destroyed.
            finishFillRate += Time.deltaTime * finishFillSpeed;
            finishMat.SetFloat("Vector1_4BE6DC8C", finishFillRate);
            gameObject.GetComponent<MeshRenderer>().material = finishMat;
            if (finishFillRate > finishFillMax)
            {
                Destroy(gameObject);
            }
        }
        if (finished)
        {
            finishMat.color = Color.red;
            finishFillRate += Time.deltaTime * finishFillSpeed;
            finishMat.SetFloat("Vector1_4BE6DC8C", finishFillRate);
            gameObject.GetComponent<MeshRenderer>().material = finishMat;
            if (finishFillRate > finishFillMax)
            {
                Destroy(gameObject);
            }
        }
        //Plays a moving sound, potentially redundant
        if (isMoving && gameObject.GetComponent<AudioSource>() && !gameObject.GetComponent<AudioSource>().isPlaying)
            gameObject.GetComponent<AudioSource>().Play();
    }

    //calculates if a movement can be made
    public bool CalculateMovement(Vector2 direction)
    {
        // Finished or dissolving cubes always report settled, so they never hold up the manager's
        // loop.
        if (finished || DestroyFlag)
            return true;
        speed = 0;
        //Stops calculation if this has already been made once in this calc
        if (calculatedMove)
        {
            // A settled cube returns at once; the manager calls this repeatedly until every cube
            // is settled.
            return calculatedMove;
        }
        //Checks which axis to take calculations from
        if (direction.x != 0)
        {
            dir = direction.x;
            horiztonal = true;
            targetQuaternion = transform.rotation * Quaternion.Euler(0f, 0f, 90f * -direction.x);
            // targetPostion accumulates, so each call steps one cell from the previous target, not
            // from the current position.
            targetPostion += Vector3.right * direction.x;
        }
        else if (direction.y != 0)
        {
            dir = direction.y;
            horiztonal = false;
            targetQuaternion = transform.localRotation * Quaternion.Euler(90f * direction.y, 0f, 0f);
            targetPostion += Vector3.forward * direction.y;
        }
        // For negative moves, the first cell crossed is the start cell, which the removal code
        // skips once via firstpass.
        if (dir == -1)
        {
            firstpass = true;
        }
        //Checks if the new position is the finish, sets calculated as nothing else matters
        if(playerManager.level.CheckFinish(targetPostion,finishID))
        {
            calculatedMove = true;
        }
        //Checks if the new position is occupied or an obstacle, preventing movement in that direction if possible
        if (playerManager.level.CheckCollision(targetPostion) || playerManager.level.CheckOccupiedMoved(targetPostion))
        {
            // Blocked by a wall or a settled cube: step back and claim the cell, which settles
            // this cube.
            targetPostion -= direction.x == 0 ? Vector3.forward * direction.y : Vector3.right * direction.x;
            calculatedMove = true;
            playerManager.level.SetOccupied(targetPostion, gameObject);
        }
        print(playerManager.level.CheckOccupied(targetPostion)+" "+ playerManager.level.CheckOccupiedMoved(targetPostion)+" "+ gameObject.name+" "+ targetPostion);
        //Checks if another cube is occupying that space, which this cube can not be directly behind
        if (playerManager.level.CheckOccupied(targetPostion) != null && !playerManager.level.CheckOccupiedMoved(targetPostion))
        {
            
            // Behind a cube that has not settled yet: step back but stay unsettled, so the next
            // pass can retry once that cube moves.
            targetPostion -= direction.x == 0 ? Vector3.forward * direction.y : Vector3.right * direction.x;
        }
        print(gameObject.name + " " + targetPostion);
        if (SingleMove && targetPostion != transform.position)
        {
            calculatedMove = true;
            playerManager.level.SetOccupied(targetPostion, gameObject);
        }
        //Sets the cube to be in movement
        if (targetPostion != transform.position)
        {
            isMoving = true;
        }
        return calculatedMove;
    }

    //Movement function moving the object in the prior direction
    public void Move()
    {
        if(finished)
        {
            return;
        }
        if (isMoving)
        {
            if (speed == 0)
            {
                xzPosition = transform.position;
                // Cube speed is fixed at 10 units per second.
                speed = 10;
                if (speed == 0)
                {
                    isMoving = false;
                    return;
                }
            }
            xzPosition = transform.position;
            xzPosition.y = 0;
            xzPosition = Vector3.MoveTowards(xzPosition, targetPostion, speed * Time.deltaTime);
            float yPos;
            yPos = Mathf.MoveTowards(transform.position.y, targetY, speed * Time.deltaTime);
            transform.position = new Vector3(xzPosition.x, yPos, xzPosition.z);
            // Rounding down with the int cast makes the trailing cell differ by direction. For
            // positive moves the current cell is checked; for negative moves the cell at +1 is
            // checked instead.
            if (dir == 1)
            {
                Vector3 pos = transform.position;
                if (playerManager.level.CheckEmpty(pos))
                {
                    if (canRemoveTiles)
                        playerManager.EndLevel();
                    else
                        RemoveObject();
                }
                else if (canRemoveTiles && playerManager.level.CheckFinish(pos,finishID))
                {
                    playerManager.FinishObject(gameObject);
                }
            }
            else if (dir == -1 && horiztonal)
            {
                Vector3 pos = new Vector3(transform.position.x + 1, transform.position.y, transform.position.z);
                if (playerManager.level.CheckEmpty(pos))
                {
                    if (canRemoveTiles)
                        playerManager.EndLevel();
                    else
                        RemoveObject();
                }
                if (canRemoveTiles && playerManager.level.CheckFinish(pos,finishID))
                {
                    playerManager.FinishObject(gameObject);
                }
            }
            else if (dir == -1)
            {
                Vector3 pos = new Vector3(transform.position.x, transform.position.y, transform.position.z + 1);
                if (playerManager.level.CheckEmpty(pos))
                {
                    if (canRemoveTiles)
                        playerManager.EndLevel();
                    else
                        RemoveObject();
                }
                if (canRemoveTiles && playerManager.level.CheckFinish(pos,finishID))
                {
                    playerManager.FinishObject(gameObject);
                }
            }
            //checks if a movement is possible and converts the detected path tile to an air tile
            if (dir == 1 && ((int)previousFrame.x != (int)transform.position.x || (int)previousFrame.z != (int)transform.position.z))
            {
                if(canRemoveTiles)
                playerManager.level.RemoveTile((int)previousFrame.x, (int)previousFrame.z);
            }
            if (dir == -1 && canRemoveTiles)
            {
                if (horiztonal && (int)previousFrame.x != (int)transform.position.x)
                {
                    // The first cell change in a negative move is skipped, so the start tile is
                    // kept until the move ends.
                    if (firstpass)
                    {
                        firstpass = false;
                    }
                    else
                        playerManager.level.RemoveTile((int)(previousFrame.x + 1f), (int)previousFrame.z);
                }
                else if ((int)previousFrame.z != (int)transform.position.z)
                {
                    if (firstpass)
                    {
                        firstpass = false;
                    }
                    else
                        playerManager.level.RemoveTile((int)previousFrame.x, (int)(previousFrame.z + 1f));
                }
            }

            //When the cube reaches where it wants to be
            if (xzPosition == targetPostion)
            {
                isMoving = false;
                //Remove the highest tile positon
                if (dir == -1 && horiztonal)
                {
                    // At the end of a negative move, the cell left behind (+1) is crumbled here,
                    // since the in-motion step never reaches it.
                    if (canRemoveTiles)
                        playerManager.level.RemoveTile((int)(previousFrame.x + 1f), (int)previousFrame.z);
                    //Check if the new location is the finish, and flags a level end when all tiles have been removed in the playerManager
                    if (canRemoveTiles && playerManager.level.CheckFinish(previousFrame,finishID))
                    {
                        playerManager.FinishObject(gameObject);
                    }
                    //Determines if the new location is out of bounds, flagging a level reset
                    if (canRemoveTiles && playerManager.level.CheckEmpty(previousFrame))
                    {
                        playerManager.EndLevel();
                    }
                    //If not dealing with tile removal, just remove the target tile
                    if (!canRemoveTiles && playerManager.level.CheckEmpty(previousFrame))
                    {
                        RemoveObject();
                    }
                }
                else if (dir == -1 && !horiztonal)
                {
                    if (canRemoveTiles)
                        playerManager.level.RemoveTile((int)previousFrame.x, (int)(previousFrame.z + 1f));
                    if (canRemoveTiles && playerManager.level.CheckFinish(previousFrame,finishID))
                    {
                        playerManager.FinishObject(gameObject);
                    }
                    if (canRemoveTiles && playerManager.level.CheckEmpty(previousFrame))
                    {
                        playerManager.EndLevel();
                    }
                    if (!canRemoveTiles && playerManager.level.CheckEmpty(previousFrame))
                    {
                        RemoveObject();
                    }
                }
            }
            previousFrame = transform.position;
            // Settled flags are cleared every frame, ready for the next swipe's calculation.
            calculatedMove = singleCheck = false;
        }
        else
        {
            calculatedMove = singleCheck = false;
        }
    }

    //Call to flag the object for destruction, prevents update and flags for deletion once the animation plays
    public void RemoveObject()
    {
        DestroyFlag = true;
    }
}
