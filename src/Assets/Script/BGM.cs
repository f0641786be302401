/*
 * Keeps the music mute state and effect playback in step with MainControllor's settings, where 1
 * means enabled.
 */
using UnityEngine;

public class BGM : MonoBehaviour
{
    public MainControllor MCScript;

    public AudioSource EFS;
    public AudioSource BGMusic;

    public AudioClip Eliminate;

    private void Update()
    {
        BGMusic.mute = MCScript.GetBGM() != 1;
    }

    public void EFSEliminate()
    {
        if (MCScript.GetBGS() == 1)
        {
            // The effect source's clip is reassigned before each play.
            EFS.clip = Eliminate;
            EFS.Play();
        }
    }

}
