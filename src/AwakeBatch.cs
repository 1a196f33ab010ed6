/*
 * Combines this object's children for static batching as soon as it awakes.
 */
using UnityEngine;

public class AwakeBatch : MonoBehaviour
{
    void Awake()
    {
        StaticBatchingUtility.Combine(gameObject);
    }
}
