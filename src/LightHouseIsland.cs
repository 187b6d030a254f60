/*
 * A MonoBehaviour whose Start and Update hooks are empty, so it holds no state.
 */
using DG.Tweening;
using MiniMap;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LightHouseIsland : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
