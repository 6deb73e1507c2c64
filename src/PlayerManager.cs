using System.Collections.Generic;
using UnityEngine;

// Manages the play field, and related operations
public class PlayerManager : MonoBehaviour
{
    //level target quaternion and a player special cube prefab
    private Quaternion targetQuaternion;
    private Quaternion childTarget;

    //local positions
    private Vector3 targetPostion;
    private float targetY;
    private Vector3 xzPosition;
    private Vector3 startingPos;
    private Vector3 pivotCorner;
    private Vector2 direction;

    //speed of the cube moving
    public float smooth = 50f;

    //reference to the level
    public LevelManager level;
    public GameObject gochild;

    //List of the shapes on scene
    public List<GameObject> shapes;
    //Movement bools
    public bool movementCalculationsOngoing;
    public bool movementsOngoing;

    //Mobile control variables
    float cooldown = 0;
    Vector2 touch = new Vector2();
    Vector2 release = new Vector2();
    Vector2 dis = new Vector2();
    int touchCount = 0;
    bool startTouch = false;

    public Material m;

    private void Awake()
    {
        shapes = new List<GameObject>();
        level = GameObject.Find("Level").GetComponent<LevelManager>();
    }

    // Start is called before the first frame update
    void Start()
    {
        targetPostion = transform.position;
        startingPos = Vector3.zero;
    }

    public void Reset()
    {
        shapes = new List<GameObject>();
        level = GameObject.Find("Level").GetComponent<LevelManager>();
        targetPostion = transform.position;
        startingPos = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        //Swipe input, store starting position
        if (Input.touchCount > 0 &&!startTouch)
        {
            touch = Input.GetTouch(0).position;
            startTouch = true;
        }
        //When the swipe is concluded, compute the direction
        if (Input.touchCount == 0 && startTouch)
        {
            // The dominant axis decides the direction, and only the sign of dis is used later.
            if(Mathf.Abs(release.x - touch.x) > Mathf.Abs(release.y-touch.y))
            {
                if(release.x> touch.x)
                {
                    dis.x = (release - touch).magnitude;
                }
                else if(release.x < touch.x)
                {
                    dis.x = -(release - touch).magnitude;
                }
            }
            else if (release.y > touch.y)
            {
                dis.y = (release - touch).magnitude;
            }
            else if (release.y < touch.y)
            {
                dis.y = -(release - touch).magnitude;
            }
            startTouch = false;
        }
        //Track the end of the swipe
        else if (startTouch)
        {
            release = Input.GetTouch(0).position;
        }
        print(dis);
        touchCount = Input.touchCount;
        // Mathf.Sign turns the swipe into -1, 0 or 1 per axis.
        direction = new Vector2(dis.x != 0 ? Mathf.Sign(dis.x) : 0, dis.y != 0 ? Mathf.Sign(dis.y) : 0);
        cooldown += Time.deltaTime;
        //Used to prevent exploding movement
        if (cooldown >= 0.5f)
        {
            dis = Vector2.zero;

            //Track cube movements
            if (direction.x != 0 || direction.y != 0)
            {
                if (!movementsOngoing)
                {
                    //reset level tracking variables
                    movementCalculationsOngoing = false;

                    //Complete the movemnt calculations on each cube until they do not allow for corrections
                    while (!movementCalculationsOngoing)
                    {
                        movementCalculationsOngoing = true;
                        //make cube movement calculations
                        foreach (GameObject shape in shapes)
                        {
                            if (shape != null)
                            {
                                bool settled = shape.GetComponent<PlayerController>().CalculateMovement(direction);
                                if (!settled)
                                {
                                    movementCalculationsOngoing = false;
                                }
                            }
                        }
                    }
                    //calcualtions complete, come movements needed in the next frame
                    movementsOngoing = true;
                    cooldown = 0;
                }
            }
        }

        //perform movements
        if (movementsOngoing)
        {
            // The flag stays set while any cube is still moving, so Move runs every frame until
            // all have arrived.
            movementsOngoing = false;

            foreach (GameObject shape in shapes)
            {
                if (shape != null)
                {
                    shape.GetComponent<PlayerController>().Move();

                    if (shape.GetComponent<PlayerController>().isMoving)
                    {
                        movementsOngoing = true;
                    }
                }
            }
        }

        //Check if all shapes are over the end
        bool levelFinished = true;
        foreach (GameObject shape in shapes)
        {
            if (shape != null)
            {
                // canRemoveTiles marks cubes that count towards completion; the level ends when
                // none remain.
                if (shape.GetComponent<PlayerController>().canRemoveTiles)
                {
                    levelFinished = false;
                }
            }
        }

        // The Count check stops a level with no players from advancing immediately.
        if (levelFinished && shapes.Count>0)
        {
            NextLevel();
        }
    }


    //Restarts the level
    public void EndLevel()
    {
        level.ResetLevel();
    }

    //Determines if an object has completed its goal, allowing it to fill the tile
    public void FinishObject(GameObject gameObject)
    {
        gameObject.GetComponent<PlayerController>().finished = true;
        // The goal tile under the cube must have an AudioSource.
        level.tiles[(int)gameObject.transform.position.x, (int)gameObject.transform.position.z].goTile.GetComponent<AudioSource>().Play();
    }

    //Next Level call, may be redundand
    void NextLevel()
    {
        level.AdvanceLevel();
    }
}
