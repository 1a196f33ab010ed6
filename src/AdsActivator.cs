/*
 * Turns on each assigned entry of the ads array during Awake and skips empty slots.
 */
using UnityEngine;

public class AdsActivator : MonoBehaviour
{
    public bool destroy;

    public GameObject[] ads;

    void Awake()
    {
        for (int i = 0; i < ads.Length; i++)
        {
            if (ads[i] != null)
                ads[i].SetActive(true);
        }
    }
}
