using UnityEngine;

//Manages background music, created at the start and kept across scene loads
public class Music_Manager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Keeps the music playing across the level reloads done with LoadScene.
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
