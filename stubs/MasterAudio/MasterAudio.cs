// Stand-in for Dark Tonic's Master Audio (not Master Audio's code): each sound played is recorded by name and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio;

public class MasterAudio : MonoBehaviour
{
    public static readonly List<string> PlayedSounds = new List<string>();

    public static void PlaySound(string sType)
    {
        PlayedSounds.Add(sType);
        Console.Out.WriteLine("[sound] " + sType);
    }
}
