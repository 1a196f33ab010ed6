/*
 * Builds the map legend and the world-space map marks for the current interface layout. Awake
 * picks the legend panel whose interface type matches the InterfaceChanger, fills it with one row
 * per configured legend point, and keeps it as the panel that later mark requests read. Each mark
 * is placed above its target, styled from the matching legend point and tracked in a list. An
 * animal's death removes its entry and ends that death subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapLegendController : MonoBehaviour {
    private static MapLegendController instance;
    /// <summary>
    /// Looked up in the scene on first access and cached; while no controller exists the lookup
    /// repeats on every access.
    /// </summary>
    public static MapLegendController Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<MapLegendController>();
            }
            return instance;
        }
    }

    public InterfaceChanger interfaceChanger;

    public List<MapPanel> LegendPanels;

    private InterfaceTypes interfaceType;
    private MapPanel currentMapPanel;
    private List<MapObject> mapObjectsList = new List<MapObject>();
    public Transform MapMarksContainer;

    public MapController mapController;

    [Serializable]
    public class MapObject {
        public Animal objectAnimal;
        public Transform mapMark;
        public Transform mapObjectTransform;
        public LegendPointType objectType;
        public bool isPlayer;
    }

    [Serializable]
    public class MapPanel {
        public GameObject legendPanel;
        public InterfaceTypes interfaceType;
        public LegendPoint[] mapMarks;
        public GameObject templateLegendPoint;
        public GameObject MapMarkTemplate;
    }

    [Serializable]
    public struct LegendPoint {
        public LegendPointType pointType;
        public Sprite pointSprite;
        public Color pointColor;
        public string pointDescription;
    }

    private void Awake() {
        // The singleton is used only if InterfaceChanger's Awake has already set it; otherwise no
        // panel is chosen and the controller stays without a current panel.
        if (interfaceChanger == null && InterfaceChanger.Instance != null) {
            interfaceChanger = InterfaceChanger.Instance;
        }

        if (interfaceChanger != null && LegendPanels.Count > 0) {
            interfaceType = interfaceChanger.interfaceType;
            foreach (var legend in LegendPanels) {
                if (legend != null) {
                    // Every panel is shown or hidden; if several share the type, the last one
                    // becomes current.
                    bool activeChecker = legend.interfaceType == interfaceType;
                    legend.legendPanel.SetActive(activeChecker);
                    if (activeChecker) {
                        currentMapPanel = legend;
                    }
                }
            }

            if (currentMapPanel != null) {
                CreateLegend();
            }
        }
    }

    private void CreateLegend() {
        if (currentMapPanel.templateLegendPoint != null && currentMapPanel.mapMarks.Length > 0) {
            Vector3 scaleTemplate = new Vector3(1, 1, 1);
            foreach (var mapMark in currentMapPanel.mapMarks) {
                var mapPoint = Instantiate(currentMapPanel.templateLegendPoint);
                var mapImage = mapPoint.GetComponentInChildren<Image>();
                if (mapImage) {
                    // A sprite wins over the color; the color is applied only when no sprite is
                    // set.
                    if (mapMark.pointSprite != null) {
                        mapImage.sprite = mapMark.pointSprite;
                    }
                    else {
                        mapImage.color = mapMark.pointColor;
                    }
                }

                var mapDescription = mapPoint.GetComponentInChildren<Text>();
                if (mapDescription) {
                    mapDescription.text = " - " + mapMark.pointDescription;
                }

                // SetParent keeps the world scale, so the local scale is reset to one afterwards.
                mapPoint.transform.SetParent(currentMapPanel.legendPanel.transform);
                mapPoint.transform.localScale = scaleTemplate;
            }
            // Hidden only after the loop, so every copy made from it started active.
            currentMapPanel.templateLegendPoint.SetActive(false);
        }
    }

    /// <summary>
    /// Linear search of the current panel's legend points; it needs a current panel to have been
    /// chosen in Awake.
    /// </summary>
    public bool HasType(LegendPointType pointType) {
        for (int i = 0; i < currentMapPanel.mapMarks.Length; i++) {
            if (currentMapPanel.mapMarks[i].pointType == pointType) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the height in order: the linked controller's map camera height, else the global
    /// controller's camera height minus one, else 50 units.
    /// </summary>
    public void CreateMapMark(LegendPointType pointType, Transform targetPos) {
        if (mapController) {
            CreateMapMark(pointType, targetPos, mapController.GetMapCameraHeight());
        }
        else if (MapController.Instance) {
            CreateMapMark(pointType, targetPos, MapController.Instance.cameraHeight - 1);
        }
        else {
            CreateMapMark(pointType, targetPos, 50);
        }
    }

    public void CreateMapMark(LegendPointType pointType, Transform targetPos, float height) {
        if (currentMapPanel.MapMarkTemplate && targetPos) {
            // The mark spawns straight above the target at the given height, with no world
            // rotation.
            var mapMarkObject = Instantiate(currentMapPanel.MapMarkTemplate,
                targetPos.position + new Vector3(0, height, 0),
                Quaternion.identity);
            if (MapMarksContainer) {
                mapMarkObject.transform.SetParent(MapMarksContainer);
            }

            MapObject mapObject = new MapObject();
            mapObject.mapMark = mapMarkObject.transform;

            // Чтобы отметки на карте не спавнились внутри игрока, т.к. культ в настоящее время спавнится у него на голове, из-за этого метка находится в меше культиста
            if (mapController) {
                // With a camera height of 100 and a mark at y 120, the shift is 100 - 120 - 1 =
                // -21, leaving the mark at y 99, just under the camera.
                if (mapController.cameraHeight <= mapObject.mapMark.position.y) {
                    mapObject.mapMark.Translate(0, mapController.cameraHeight - mapObject.mapMark.position.y - 1, 0);
                }
            }

            mapObject.mapObjectTransform = targetPos;
            mapObject.objectType = pointType;

            // Меняем спрайт или цвет в зависимости от типа
            var spriteR = mapMarkObject.GetComponentInChildren<SpriteRenderer>();
            var meshR = mapMarkObject.GetComponentInChildren<MeshRenderer>();

            if (spriteR != null || meshR != null) {
                // Only the first legend point of the same type is used, and a sprite renderer
                // takes precedence over a mesh renderer. The mesh color goes through material,
                // which gives that renderer its own material copy.
                if (currentMapPanel.mapMarks.Length > 0) {
                    for (int i = 0; i < currentMapPanel.mapMarks.Length; i++) {
                        if (currentMapPanel.mapMarks[i].pointType == pointType) {
                            if (spriteR != null) {
                                if (currentMapPanel.mapMarks[i].pointSprite != null)
                                    spriteR.sprite = currentMapPanel.mapMarks[i].pointSprite;
                                else {
                                    spriteR.color = currentMapPanel.mapMarks[i].pointColor;
                                }
                            }
                            else if (meshR != null) {
                                meshR.material.color = currentMapPanel.mapMarks[i].pointColor;
                            }
                            break;
                        }
                    }
                }
            }

            // Нужно для того чтобы по смерти объекта нам было понятно что с этим объектом и можно ли удалить его метку.
            var objectAnimal = targetPos.GetComponentInChildren<Animal>(true);
            // The search includes inactive children, so a target whose animal is disabled is still
            // linked; isPlayer compares against the player singleton.
            if (objectAnimal != null) {
                mapObject.isPlayer = objectAnimal == Player.Instance;
                mapObject.objectAnimal = objectAnimal;
                objectAnimal.mapMark = mapMarkObject;

                var health = objectAnimal.GetAbility<Health>();
                if (health != null) {
                    // The entry is dropped when this animal dies, and DeleteMapMark then removes
                    // this subscription itself.
                    health.Death += DeleteMapMark;
                }
            }

            // Every mark is tracked, even one without an animal, but DeleteMapMark can only remove
            // entries that hold an animal.
            mapObjectsList.Add(mapObject);
        }
    }

    /// <summary>
    /// Unsubscribes first so a repeated death event cannot reach it again, then removes the first
    /// entry whose animal equals the health's animal.
    /// </summary>
    public void DeleteMapMark(Health objectAnimalHealth, string source)
    {
        if (objectAnimalHealth != null)
        {
            objectAnimalHealth.Death -= DeleteMapMark;
            var animal = objectAnimalHealth.animal;
            if (animal != null) {
                foreach (var mapObject in mapObjectsList)
                {
                    if (mapObject.objectAnimal != null && mapObject.objectAnimal.Equals(animal))
                    {
                        mapObjectsList.Remove(mapObject);
                        // The break must follow Remove: continuing the foreach after changing the
                        // list would throw InvalidOperationException.
                        break;
                    }
                }
            }
        }
    }
}
