/*
 * On start, registers a map mark of ObjectType for this transform, 5 below the map camera height.
 */
using UnityEngine;

public class MapMarkCreater : MonoBehaviour
{
    public LegendPointType ObjectType;

    void Start()
    {
        if (MapLegendController.Instance != null && MapController.Instance != null)
        {
            MapLegendController.Instance.CreateMapMark(ObjectType, transform, MapController.Instance.cameraHeight - 5f);
        }
    }
}
