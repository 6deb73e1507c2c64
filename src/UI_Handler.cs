using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class UI_Handler : MonoBehaviour
{
    // This handlers all UI in this game,
    //  It's not great, but it works.
    public GameObject main;
    public GameObject audio;
    /// <summary>
    /// Mixer parameters are set straight from Slider.value, so each slider's min and max must be in
    /// decibels on the mixer's scale, with -80 as the silent end.
    /// </summary>
    public Slider MusicLvl, SFXLvl;
    public AudioMixer mixer;
    public bool sfxSound, paused;

    private void Start() 
    {
        sfxSound = false;
        if(!PlayerPrefs.HasKey("Music_Vol")) //Just a quick  questions if this is is true. Then.
        {
            PlayerPrefs.SetFloat("Music_Vol", 0.75f); // shits us to 75% volume.
        }

        if(!PlayerPrefs.HasKey("SFX_Vol"))
        {
            //Do as the last question, but with sound effects.
            PlayerPrefs.SetFloat("SFX_Vol", 0.75f);
        }

        // Stored levels are normalized 0 to 1 and are mapped back onto each slider's own range
        // here; a missing key was seeded to 0.75 just above.
        MusicLvl.normalizedValue = PlayerPrefs.GetFloat("Music_Vol");
        SFXLvl.normalizedValue = PlayerPrefs.GetFloat("SFX_Vol");
        
        UpdateAudioLevels();
        
        sfxSound = false; 

        // At startup anything at or below 5% is forced to -80, while UpdateAudioLevels mutes only
        // at exactly zero, so a level like 3% is muted on launch but audible after later changes.
        if(MusicLvl.normalizedValue <= 0.05f)
        {
            mixer.SetFloat("Music_Vol", -80);

        }

        if(SFXLvl.normalizedValue <= 0.05f)
        {
            mixer.SetFloat("SFX_Vol", -80);

        }
        
        sfxSound = true;
    }

    private void Update() 
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            main.SetActive(!main.activeSelf); // !main.activeSelf is a badass coder-tool syntax.
        }
        // Runs every frame, so the menu or the audio panel being open keeps time frozen even when
        // a button changes it.
        if(main.activeSelf || audio.activeSelf)
        {
            Time.timeScale = 0;
        }
        else 
        {
            Time.timeScale = 1;
        }
    }

    public void PauseGame()
    {
        main.SetActive(!main.activeSelf); // !main.activeSelf is a badass coder-tool syntax.
        if(main.activeSelf || audio.activeSelf)
        {
            Time.timeScale = 0;
        }
        else 
        {
            Time.timeScale = 1;
        }
    }

    public void Play_Game()
    {
        // LoadScene finishes on a later frame, so setting "Level" afterwards still lands before
        // the new scene starts.
        SceneManager.LoadScene(1);
        PlayerPrefs.SetInt("Level", 0); // Sets the level to 0, or the first level.
    }

    public void Change_Audio()
    {
        main.SetActive(false); // We don't need this shit.
        audio.SetActive(true);
        UpdateAudioLevels();
    }

    public void Exit_Game()
    {
        Application.Quit(); // Tells the game to exit.
    }

    public void Save_Audio()
    {   
        sfxSound = false; 
        PlayerPrefs.SetFloat("Music_Vol", MusicLvl.normalizedValue); // With the key name
        PlayerPrefs.SetFloat("SFX_Vol", SFXLvl.normalizedValue); // Set to the value of the slider.
        UpdateAudioLevels(); // And update the levels

        main.SetActive(true);
        audio.SetActive(false);
    }

    public void UpdateAudioLevels()
    {
        sfxSound = false; 
        mixer.SetFloat("Music_Vol", MusicLvl.value); // Uses the Audio mixer to set the volume to correct levels
        mixer.SetFloat("SFX_Vol", SFXLvl.value); // Same deal here. No idea why -80 is far left.

        if(MusicLvl.normalizedValue<=0)
        {
            mixer.SetFloat("Music_Vol", -80);
        }

        if(SFXLvl.normalizedValue <= 0)
        {
            mixer.SetFloat("SFX_Vol", -80);
        }

        sfxSound = true;
    }

    public void UpdateSFXLevels() //We use this bit of code to make sure that the SFX volume is updated.
    {
        // Starts this object's own AudioSource only when idle, so dragging the slider plays a
        // preview without restarting it on each change.
        if(!GetComponent<AudioSource>().isPlaying)
            GetComponent<AudioSource>().Play();
        UpdateAudioLevels();
    }

    public void Cancel_Audio()
    {
        sfxSound = false; 
        // Reloads the last saved values, discarding unsaved slider moves before the mixer is
        // updated.
        MusicLvl.normalizedValue = PlayerPrefs.GetFloat("Music_Vol"); //When we cancel, we want to make sure that whatever we change isn't saved.
        SFXLvl.normalizedValue = PlayerPrefs.GetFloat("SFX_Vol"); // So we set it back to whatever it last read.
        UpdateAudioLevels(); // And let the program take it from there.
        main.SetActive(true); // This just regenerates the stuff, to make sure it's visibily correct.
        audio.SetActive(false);
    }

    public void Continue()
    {
        main.SetActive(false); 
        Time.timeScale = 1;
    }

}
