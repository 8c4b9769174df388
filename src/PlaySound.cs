/*
 * Plays or stops Master Audio sounds chosen by index from an inspector list of sound names, so a
 * caller such as an animation event or a UI callback only has to pass an integer.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlaySound : MonoBehaviour
{
    public List<string> sounds;

    public void PlaySoundEffect(int index)
    {
        if (index < sounds.Count)
        {
            if (sounds[index] != null)
            {
                MasterAudio.PlaySound(sounds[index]);
            }
        }
    }

    public void StopSoundEffect(int index)
    {
        if (index < sounds.Count)
        {
            if (sounds[index] != null)
            {
                MasterAudio.StopAllOfSound(sounds[index]);
            }
        }
    }
}
