/*
 * Marks a home location: the spawn target defaults to the home's own transform, and a map mark is
 * created either through the map legend controller or, if there is none, from the mapMark prefab.
 */
using UnityEngine;

public class Home : MonoBehaviour
{
    public Transform spawnObjectsTarget;
    void Start()
    {
        if(spawnObjectsTarget == null)
        {
            spawnObjectsTarget = transform;
        }
        CreateMapMark();
    }

    private void CreateMapMark()
    {
        if (MapLegendController.Instance)
        {
            MapLegendController.Instance.CreateMapMark(LegendPointType.Home, transform);
        }
        else
        {
            var prefab = GamePrefabs.Prefabs.mapMark;
            // The mark sits at the home's XZ position, at 5 below the map camera height, or at 30
            // when there is no map controller.
            var marker = Instantiate(prefab, (transform.position).XZ(MapController.Instance ? MapController.Instance.cameraHeight - 5 : 30), prefab.transform.rotation);
            marker.transform.SetParent(this.transform);
            var renderer = marker.GetComponentInChildren<Renderer>();
            // Reading material gives this renderer its own copy, so the magenta tint leaves other
            // users of the shared material unchanged.
            var mat = renderer.material;
            mat.color = Color.magenta;
        }
    }
}
