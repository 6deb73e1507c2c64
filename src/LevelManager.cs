using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

// Manages the level, creating based on read in level data
public class LevelManager : MonoBehaviour
{
    //Tile object
    public struct Tiles
    {
        public GameObject goTile;

        public int ID;

        public GameObject occupant;

        public float fillRate;

        public bool destoryed;

        public bool soundPlayed;

        public Tiles(GameObject go, int i)
        {
            goTile = go;
            ID = i;
            occupant = null;
            fillRate = 0f;
            destoryed = false;
            soundPlayed = false;
        }
    };

    //Grid of tiles
    public Tiles[,] tiles;
    //Current level index
    public int currentLevel;

    //GameObjects for prefabs
    public GameObject goTile;
    public GameObject goWall;
    public GameObject goGoal;
    public GameObject goPlayer;
    public GameObject goCubePlayer;
    public GameObject goPlayerManager;
    public GameObject goP;

    //List of the level data
    public string[] lvl;

    //Helper structure, used in level generation
    struct CellData
    {
        public int x;

        public int y;

        public int id;

        public CellData(int x, int y, int id)
        {
            this.x = x;
            this.y = y;
            this.id = id;
        }
    };
    //A list of CellData to be populated
    private List<CellData> cellData;

    //UI elements - text that reflects level
    public TextMeshProUGUI lvlText;

    //Shader for the cube player material
    public Shader playerCube;

    //Initialise the level
    void Start()
    {
        // A missing key reads as 0, so a first run starts at the first level.
        currentLevel = PlayerPrefs.GetInt("Level");
        // Saved progress past the last level (e.g. after finishing the game) wraps back to level
        // 0.
        if (currentLevel > lvl.Length - 1)
        {
            currentLevel = 0;
        }
        //Generates the level
        Instantiate(goPlayerManager);
        generateLevel(currentLevel);
        //Sets the UI text
        lvlText.text = "Level " + (currentLevel + 1);
    }

    //Calls to advance to the next level
    public void AdvanceLevel()
    {
        // The incremented index is saved before the scene load, so a finished game stores
        // lvl.Length and Start wraps it to 0.
        currentLevel++;
        //Stores the current level
        PlayerPrefs.SetInt("Level", currentLevel);
        //If end of game reached, go back to main menu
        if (currentLevel > lvl.Length - 1)
        {
            SceneManager.LoadScene(0);
            // The music object survives scene loads, so it is removed here when returning to the
            // menu.
            Destroy(GameObject.Find("LvlMusic"));
        }
        //Otherwise, reset to initialise the next level
        else
            SceneManager.LoadScene(1);
    }

    //Resets current level
    public void ResetLevel()
    {
        // Reloading the scene rebuilds everything from Start, which rereads the saved level index.
        SceneManager.LoadScene(1);
    }

    //Creates the level based on level string
    private void generateLevel(int levelID)
    {
        //Destroy any existing tiles
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        //Generate a new dataset for the tiles
        cellData = new List<CellData>();
        //Extracts the CSV data to read each tile in turn
        string[] rows = lvl[levelID].Split(";".ToCharArray());
        foreach (string r in rows)
        {
            string[] cols = r.Split(",".ToCharArray());
            //converts the csv data to ints
            int x = 0, y = 0, id = 0;
            int.TryParse(cols[0], out x);
            int.TryParse(cols[1], out y);
            int.TryParse(cols[2], out id);
            //add to data set
            cellData.Add(new CellData(x, y, id));
        }
        //Grid of tiles, initialised to maximum possible size
        tiles = new Tiles[12, 12];
        //Iterate through the cell data to create the tiles, based on the values
        //IDs are: 0 - air, 1 - wall, 2 - path tile, 3 - goal, 8 - Cube Player, 9 - Sphere Player 
        foreach (CellData data in cellData)
        {
            //Handle wall tiles
            if (data.id == 1)
            {
                // Walls get ID 0, which the height check below uses to raise them to -0.1.
                tiles[data.x, data.y] = new Tiles(Instantiate(goWall, transform), 0);
            }
            //Handle path tiles
            if (data.id == 2)
            {
                tiles[data.x, data.y] = new Tiles(Instantiate(goTile, transform), 2);
                // Each path tile gets its own material so its crumble value can be animated
                // independently.
                tiles[data.x, data.y].goTile.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Breakoff"));
            }
            //Handle the goal tile
            if (data.id == 3)
            {
                // Goal tiles use ID 5; CheckFinish compares this against a player's finishID, so
                // only a player with finishID 5 can finish here.
                tiles[data.x, data.y] = new Tiles(Instantiate(goGoal, transform), 5);
            }
            //Handle the Cube player
            if (data.id == 8)
            {
                // A player start cell is also a breakable path tile under the player.
                tiles[data.x, data.y] = new Tiles(Instantiate(goTile, transform), 2);
                tiles[data.x, data.y].goTile.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Breakoff"));
                GameObject temp = Instantiate(goCubePlayer);
                temp.transform.parent = GameObject.Find("Player_Manager(Clone)").transform;
                temp.transform.position = new Vector3(data.x, 0f, data.y);
                temp.GetComponent<MeshRenderer>().material = new Material(playerCube);
                // The start cell is marked occupied so other cubes treat it as blocked from the
                // first move.
                tiles[data.x, data.y].occupant = temp;
                GameObject.Find("Player_Manager(Clone)").GetComponent<PlayerManager>().shapes.Add(temp);
            }
            //Handle the Sphere player
            if (data.id == 9)
            {
                print("Adding Player");
                tiles[data.x, data.y] = new Tiles(Instantiate(goTile, transform), 2);
                tiles[data.x, data.y].goTile.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Breakoff"));
                GameObject temp = Instantiate(goPlayer);
                temp.transform.parent = GameObject.Find("Player_Manager(Clone)").transform;
                temp.transform.position = new Vector3(data.x, 0f, data.y);
                temp.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Disolve"));
                tiles[data.x, data.y].occupant = temp;
                GameObject.Find("Player_Manager(Clone)").GetComponent<PlayerManager>().shapes.Add(temp);
            }
            //Sets the tile to the correct height
            if (tiles[data.x, data.y].goTile != null)
            {
                // Tiles sit below the players, at y = -0.55.
                tiles[data.x, data.y].goTile.transform.position = new Vector3(data.x, -0.55f, data.y);
            }
            if (tiles[data.x, data.y].goTile != null && tiles[data.x, data.y].ID == 0)
            {
                // Walls (ID 0) sit higher, at y = -0.1, so they stand up as obstacles.
                tiles[data.x, data.y].goTile.transform.position = new Vector3(data.x, -0.1f, data.y);
            }
        }
    }

    //Handles the keybinds and the tile animation
    private void Update()
    {
        //Reset Button
        if (Input.GetKeyDown(KeyCode.R))
        {
            ResetLevel();
        }
        //Next Level
        if (Input.GetKeyDown(KeyCode.X))
        {
            AdvanceLevel();
        }

        //Tile creation animation and sound
        for (var i = 0; i < 12; i++)
        {
            for (var j = 0; j < 12; j++)
            {
                // Only breakable path tiles (ID 2) animate; walls and goals are skipped.
                if (tiles[i, j].ID == 2 && tiles[i, j].goTile != null)
                {
                    if (!tiles[i, j].destoryed)
                    {
                        // Untouched tiles hold fill at 0; once marked destroyed, fill rises by
                        // deltaTime and the tile is removed after about one second.
                        tiles[i, j].fillRate = 0;
                    }
                    else
                    {
                        tiles[i, j].fillRate += Time.deltaTime;
                        // The flag makes the crumble sound play once rather than every frame.
                        if (!tiles[i, j].soundPlayed)
                        {
                            tiles[i, j].soundPlayed = true;
                            tiles[i, j].goTile.GetComponent<AudioSource>().Play();
                        }
                        if (tiles[i, j].fillRate > 1f)
                        {
                            Destroy(tiles[i, j].goTile);
                        }
                    }
                    // The material is read after a possible Destroy this frame; Unity destroys at
                    // frame end, so the object is still reachable.
                    tiles[i, j].goTile.GetComponent<MeshRenderer>().material.SetFloat("Vector1_4BE6DC8C", tiles[i, j].fillRate);
                }
            }
        }
    }

    //Functions called by PlayerSphereController and PlayerController

    //Removes a tile, starting it's animation
    public void RemoveTile(int x, int z)
    {
        // Goal tiles never crumble.
        if (tiles[x, z].goTile.tag == "Finish")
        {
            return;
        }
        else
            tiles[x, z].destoryed = true;
    }

    //Checks a position for a tile
    public bool CheckEmpty(Vector3 pos)
    {
        // A tile already marked destroyed counts as empty while it is still animating, so a cube
        // on it falls.
        if (tiles[(int)pos.x, (int)pos.z].goTile == null || tiles[(int)pos.x, (int)pos.z].destoryed)
            return true;
        else
            return false;
    }

    //Checks a position to return if a tile is an obstacle
    public bool CheckCollision(Vector3 pos)
    {
        if (tiles[(int)pos.x, (int)pos.z].goTile == null)
            return false;
        else if (tiles[(int)pos.x, (int)pos.z].goTile.tag == "Obstacle")
            return true;
        else
            return false;
    }

    //Checks if the current tile is the goal
    public bool CheckFinish(Vector3 pos,int finishID)
    {
        if (tiles[(int)pos.x, (int)pos.z].goTile == null)
            return false;
        else if (tiles[(int)pos.x, (int)pos.z].goTile.tag == "Finish" && tiles[(int)pos.x, (int)pos.z].ID == finishID)
        {
            return true;
        }
        else
            return false;
    }

    //Checks the tile at a position for the level end sound
    public void PlayFinishSound(Vector3 pos, int finishID)
    {
        if (tiles[(int)pos.x, (int)pos.z].goTile == null)
            return;
    }

    //Sets a tile as occupied by the gameobject
    public void SetOccupied(Vector3 pos, GameObject g)
    {
        // The old cell is cleared using the object's current position before the new cell is
        // claimed.
        tiles[(int)g.transform.position.x, (int)g.transform.position.z].occupant = null;
        tiles[(int)pos.x, (int)pos.z].occupant = g;
    }

    //Checks if a tile is occupied and returns it
    public GameObject CheckOccupied(Vector3 pos)
    {
        if (tiles[(int)pos.x, (int)pos.z].goTile == null)
            return null;
        if (tiles[(int)pos.x, (int)pos.z].occupant != null)
            return tiles[(int)pos.x, (int)pos.z].occupant;
        return null;
    }

    //Determines if the object is premovement, prevents multiple objects targeting the same tile
    public bool CheckOccupiedMoved(Vector3 pos)
    {
        // Only a cube whose move is already settled counts as a blocker. This needs a
        // PlayerController on the occupant.
        if (tiles[(int)pos.x, (int)pos.z].occupant != null && tiles[(int)pos.x, (int)pos.z].occupant.GetComponent<PlayerController>().calculatedMove)
            return true;
        return false;
    }

    //Clears all detected occupations
    public void ClearOccupied()
    {
        for (var i = 0; i < 12; i++)
        {
            for (var j = 0; j < 12; j++)
            {
                tiles[i, j].occupant = null;
            }
        }
    }
}
