/*
 * Builds spinning previews of the player for shop items. The first call copies the player into a
 * template stripped of physics and most abilities. Later items get clones of that template, placed
 * at the item's camera target and rendered by that camera into a RenderTexture shown in the item's
 * skin image. Rotation and animation use unscaled time.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class Mannequin : Animal {
    public static bool creatingMannequin { get; private set; }

    [NonSerialized]
    protected static Mannequin mainMannequin;
    public CustomizeAbillity mainCustomize;
    internal RenderTexture texture;
    public Camera camera;
    private Vector3 vecUp = Vector3.up;
    [SerializeField][HideInInspector]
    private ShopItem shopItem;

    public static Mannequin CreateMannequin(ShopItem shopItem) {
        Mannequin mannequin = null;
        if (mainMannequin == null) {
            creatingMannequin = true;
            mannequin = new GameObject("Mannequin", typeof(Mannequin)).GetComponent<Mannequin>();
            var player = Instantiate(Player.Instance, mannequin.transform);
            player.transform.Set(mannequin.transform, false, false);
            player.transform.localScale = Vector3.one;
            mannequin.transform.localScale = Vector3.one;
            player.mapMark = null;
            // Removes only the copied player component; its copied child objects stay as the
            // mannequin's body.
            DestroyImmediate(player);

            shopItem.mannequin = mannequin;
            mainMannequin = shopItem.mannequin;
            creatingMannequin = false;
        }
        else if (shopItem.mannequin == null) {
            // Later mannequins clone the first, already stripped one rather than copying the
            // player again.
            mannequin = shopItem.mannequin = Instantiate(mainMannequin, shopItem.transform.position, Quaternion.identity);
            shopItem.mannequin = mannequin;
            mannequin.shopItem = shopItem;
        }
        else {
            mannequin = shopItem.mannequin;
        }

        // Without a target the item gets a camera from the prefab, and that camera's first child
        // becomes the spot the mannequin is placed on.
        if (shopItem.mannequinTarget == null) {
            shopItem.camera = Instantiate(GamePrefabs.Prefabs.mannequinCamera, shopItem.transform).GetComponent<Camera>();
            shopItem.mannequinTarget = shopItem.camera.transform.GetChild(0);
            shopItem.camera.transform.localPosition = shopItem.camera.transform.localPosition.YZ();
        }

        shopItem.mannequin = mannequin;
        mannequin.shopItem = shopItem;

        mannequin.transform.Set(shopItem.mannequinTarget, false, true);
        mannequin.transform.localScale = mainMannequin.transform.localScale;
        mannequin.camera = shopItem.camera;
        mannequin.shopItem = shopItem;
        mannequin.Initialize();


        if (shopItem.skinImage == null || mannequin.texture == null) {
            Debug.Log(shopItem.name + shopItem.transform.parent.name + shopItem.transform.parent.parent.name);
        }

        shopItem.skinImage.texture = mannequin.texture;

        mannequin.animalTransform = mannequin.transform;
        return mannequin;
    }

    /// <summary>
    /// Only caches the transform; the base Awake runs later from Initialize, after physics and
    /// extra abilities have been removed.
    /// </summary>
    protected override void Awake() {
        animalTransform = transform;
    }

    public void Initialize() {
        var renderers = GetComponentsInChildren<Renderer>(true);
        foreach (var r in renderers) {
            r.gameObject.layer = LayerMask.NameToLayer("Shop");
        }

        var canvas = transform.root.GetComponentInChildren<Canvas>();
        var cs = canvas.GetComponent<CanvasScaler>();

        // The texture matches the image's on-screen pixels: with a reference height of 1080 and a
        // 2160 pixel canvas the scale is 2, so a 100 by 150 image gets a 200 by 300 texture.
        float scale = canvas.pixelRect.height / cs.referenceResolution.y;
        var imageSize = shopItem.skinImage.rectTransform.rect.size * scale;
        // A mannequin made again lets go of its last texture first.
        if (texture != null) texture.Release();
        if (Application.isPlaying) {
            texture = new RenderTexture((int)imageSize.x, (int)imageSize.y, 16);
        }
        else {
            texture = new RenderTexture(128, 128, 16);
        }
        texture.filterMode = FilterMode.Point;
        camera.targetTexture = texture;

        List<UnityEngine.Object> addictiveScripts = new List<UnityEngine.Object>();

        addictiveScripts.AddRange(GetComponentsInChildren<Rigidbody>(true));
        addictiveScripts.AddRange(GetComponentsInChildren<Collider>(true));

        var abilities = new List<Ability>(GetComponentsInChildren<Ability>(true));

        // Customize abilities on active objects are bound to this mannequin and taken off the
        // list, so they survive; every other ability, rigidbody and collider is destroyed. The i--
        // revisits the slot that the next element moved into.
        for (int i = 0; i < abilities.Count; i++) {
            if ((abilities[i] as CustomizeAbillity) && abilities[i].gameObject.activeSelf) {
                abilities[i].animal = this;
                abilities.RemoveAt(i);
                i--;
            }
        }

        addictiveScripts.AddRange(abilities.ToArray());

        foreach (var script in addictiveScripts) {
            DestroyImmediate(script);
        }

        base.Awake();

        // Unscaled update mode keeps the preview animating when the time scale is zero.
        foreach (var animator in animators) {
            if (animator.isInitialized) {
                animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                animator.SetFloat("moveForward", 1);
            }
        }

        if (animalTransform == null) {
            animalTransform = transform;
        }

        animalTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Rebuilds lookups from the abilities left on the mannequin: the dictionary keeps the first
    /// one found per type, and all AbilityAwake calls finish before any AbilityStart.
    /// </summary>
    protected override void InitializeAbilities() {
        collisionCheckers = new List<Ability>();
        
        abilities = new List<Ability>(GetComponentsInChildren<Ability>(true));
        foreach (var ability in abilities) {
            ability.animal = this;
        }

        abilitiesDictionary = new Dictionary<Type, Ability>();
        foreach (var ability in abilities) {
            if (!abilitiesDictionary.ContainsKey(ability.GetType())) {
                abilitiesDictionary.Add(ability.GetType(), ability);
            }
        }

        foreach (var ability in abilities) {
            ability.AbilityAwake();
        }

        foreach (var ability in abilities) {
            ability.AbilityStart();
        }
    }


    /// <summary>
    /// Once animators exist, one Update right away gives the model its pose and angle on the first
    /// enabled frame.
    /// </summary>
    void OnEnable() {
        if (animators != null) {
            Update();
        }
    }

    protected override void Update() {
        if (shopItem == null || !shopItem.freezeMannequin) {
            // The angle is absolute, 30 degrees per unscaled second, so all mannequins turn in
            // step: at 12 seconds each is at 360. A frozen item keeps its last angle.
            animalTransform.eulerAngles = Vector3.up * 30 * Time.unscaledTime;
        }

        if (animators != null) {
            foreach (var animator in animators) {
                // Replaces, each frame, the value of 1 set in Initialize.
                animator.SetFloat("moveForward", 0.3f);
            }
        }
    }

    public void ForceUpdate() {
        Update();
    }
}
