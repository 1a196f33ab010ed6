/*
 * Marker component in the LevelMenu namespace that has no behaviour of its own.
 */
using UnityEngine;

namespace LevelMenu
{
    public class AdsPlaceholder : MonoBehaviour
    {
    }
}
