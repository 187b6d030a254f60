/*
 * Switches the fire and its light on or off and keeps DayTime's SimplGameFires list in step,
 * adding the transform when lit and removing it when put out. OnDisable puts the fire out, and
 * IsFire reads false while the object is inactive.
 */
using System.Collections.Generic;
using PG.Patterns;
using UnityEngine;

public class SimpleGameFire : MonoBehaviour
{
    [SerializeField]
    private GameObject fireObject;

    [SerializeField]
    private GameObject light;

    bool fire;

    public bool IsFire
    {
        get { return gameObject.activeInHierarchy && fire; }
        set
        {
            fire = value;
            light.SetActive(value);
            if (fireObject)
                fireObject.SetActive(value);

            if (value)
            {
                Singleton<DayTime>.Instance.SimplGameFires.Add(transform);
            }
            else
            {
                Singleton<DayTime>.Instance.SimplGameFires.Remove(transform);
            }
        }
    }

    void OnDisable()
    {
        IsFire = false;
    }

}
