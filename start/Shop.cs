// The shop, one builder for the menu and the game: ShopController with its tabs (skins, upgrades, the paid
// models tab and, in the ages variant, ages), the buy-tab screen, the items with their mannequin previews,
// and the player's parts the shop sells (a second model, AgeAbility with its ages).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The ages variant (settings.json "ages"): the player has an AgeAbility and grows through the ages bought
    /// in the shop. As the code has it, MenuManager.btnLevel and MissionManager then pick the mission by the
    /// age, not by the level, so it is a variant of its own, off in the shipped settings; tests may switch it.
    /// </summary>
    public static bool Ages = ReadSetting("ages");

    static List<Age> ageAssets;

    static bool ReadSetting(string key)
    {
        return SettingsFile().TryGetProperty(key, out var value) && value.GetBoolean();
    }

    /// <summary>
    /// The player's parts that the shop sells (called from BuildPlayer): a second model that the paid Models
    /// tab unlocks (CustomizeModelAbility shows it once bought) and, in the ages variant, AgeAbility "Age".
    /// </summary>
    static void ShopAbilities(GameObject player)
    {
        var alt = Build.Node("ModelAlt", player.transform);
        var altAnimator = alt.AddComponent<Animator>();
        alt.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Build.Material("SkinBrown");
        alt.SetActive(false);
        var models = Ability<CustomizeModelAbility>(player, "Models");
        models.selected = 1;
        models.skins = new List<CustomizeModelAbility.Skin>
        {
            new CustomizeModelAbility.Skin { animators = new List<Animator> { player.transform.Find("Model").GetComponent<Animator>() } },
            new CustomizeModelAbility.Skin { animators = new List<Animator> { altAnimator } }
        };
        if (!Ages) return;
        var age = Ability<AgeAbility>(player, "Age");
        age.ages = AgeAssets();
        age.selected = 0;
    }

    /// <summary>The Age assets: a child can't attack yet, each age is bigger and stronger.</summary>
    public static List<Age> AgeAssets()
    {
        return ageAssets ?? (ageAssets = new List<Age> { ShopAge("Child", 0.6f, 0.5f, "AttackAbility"), ShopAge("Teen", 0.8f, 0.8f), ShopAge("Adult", 1f, 1f) });
    }

    static Age ShopAge(string name, float scale, float stats, params string[] abilitiesOff)
    {
        var age = ScriptableObject.CreateInstance<Age>();
        age.name = name;
        SetField(age, "scale", scale);
        SetField(age, "statsMultiplier", stats);
        SetField(age, "abilitiesTypesToDeactivate", new List<string>(abilitiesOff));
        return age;
    }

    /// <summary>
    /// The shop under the Shop panel: GameManager.Init finds its ShopController and initializes it; the
    /// panels find the player's abilities by type name, as a scene's do. Prices: skins and upgrades from the
    /// book's sheets named like their panels (SkinsShop, AbilitiesShop), tabs and ages as set here.
    /// </summary>
    static void BuildShop(UIController ui, Transform shop, bool inMenu)
    {
        // Mannequin sizes its texture by the canvas scaler.
        var canvas = shop.root.gameObject;
        if (canvas.GetComponent<CanvasScaler>() == null) canvas.AddComponent<CanvasScaler>();
        if (!inMenu) ui.moneyCounters = ui.moneyCounters.Append(Build.Text("Money", shop, "0")).ToArray();
        // AgeAbility.Grow spawns its particles from GamePrefabs, which the menu otherwise lacks.
        if (inMenu && Ages)
        {
            var prefabs = Build.Node("GamePrefabs");
            SetField(prefabs.AddComponent<GamePrefabs>(), "prefabs", GamePrefabsAsset());
        }

        var ctrl = Build.Panel("ShopController", shop).AddComponent<ShopController>();
        ctrl.activeTabSprite = Build.Sprite("TabOn");
        ctrl.inactiveTabSprite = Build.Sprite("TabOff");
        ctrl.tabs = new List<ShopController.ShopTab>();
        var bar = Build.Panel("Tabs", ctrl.transform);
        bar.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 60f);
        var grid = bar.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(100f, 60f);
        grid.spacing = new Vector2(10f, 0f);
        var scaler = bar.AddComponent<GridLayoutScaler>();
        scaler.layoutGroup = grid;
        scaler.shopCtrl = ctrl;

        // Skins: the template item shows skin 0; SkinsShop clones it for the others.
        var skins = Build.Panel("SkinsShop", ctrl.transform, false).AddComponent<SkinsShop>();
        skins.useCloudData = true;
        skins.mainShop = true;
        skins.customizeName = typeof(CustomizeMaterialAbility).FullName;
        skins.skins = new[] { new Skin(), new Skin(), new Skin() };
        // ShopController lends this item's mannequin to the current age's preview, so the item (and the copies
        // SkinsShop makes beside it) stays on whatever tab is open.
        var item = Item<SkinShopItem>("Skin", ctrl.transform);
        item.gameObject.AddComponent<Button>().onClick.AddListener(item.Select);
        item.shop = skins;
        item.skinName = Build.Text("Name", item.transform);
        item.priceText = Build.Text("Price", item.transform);
        item.stateText = Build.Text("State", item.transform);
        item.descriptionText = Build.Text("Description", item.transform);
        // Its own canvas: the Alternative layout's copies stand at the scene's root, where Mannequin looks for one.
        item.gameObject.AddComponent<Canvas>().gameObject.AddComponent<CanvasScaler>();
        skins.templateSkin = item;
        Build.Button("ButtonPrevSkin", skins.transform, () => skins.ChangeSkin(-1));
        Build.Button("ButtonNextSkin", skins.transform, () => skins.ChangeSkin(1));
        ctrl.skinsShop = skins;
        ShopTab(ctrl, bar.transform, "Skins", skins);

        // Upgrades: a row per upgradable ability, prices from the book, levels per skin above its bonus.
        var upgrades = Build.Panel("AbilitiesShop", ctrl.transform, false).AddComponent<AbilitiesShop>();
        upgrades.useCloudData = true;
        upgrades.baseUpgrade = true;
        UpgradeRow(upgrades.transform, "Health", typeof(Health));
        UpgradeRow(upgrades.transform, "Attack", typeof(AttackAbility));
        ShopTab(ctrl, bar.transform, "Upgrades", upgrades);

        // The paid tab: bought per skin, it frees the player's second model.
        var models = Build.Panel("ModelsShop", ctrl.transform, false).AddComponent<ShopPanel>();
        Item<ShopItem>("ModelPreview", models.transform);
        var paid = ShopTab(ctrl, bar.transform, "Models", models);
        paid.paid = true;
        paid.price = 400;
        paid.connectedAbilityTypeName = typeof(CustomizeModelAbility).Name;
        paid.lockIcon = Build.Image("Lock", paid.transform, Build.Sprite("Lock")).gameObject;

        if (Ages)
        {
            var agesShop = Build.Panel("AgesShop", ctrl.transform, false).AddComponent<AgesShop>();
            agesShop.customizeName = typeof(AgeAbility).FullName;
            agesShop.ageItems = AgeAssets().Select((age, i) => new AgesShop.AgeItem { age = age, price = 300 * i }).ToList();
            agesShop.ageShopItems = new[] { AgePreview("AgeNow", agesShop.transform), AgePreview("AgeNext", agesShop.transform) };
            agesShop.priceText = Build.Text("AgePrice", agesShop.transform);
            agesShop.buttonBuy = Build.Button("ButtonBuyAge", agesShop.transform, agesShop.UpgradeAge).gameObject;
            agesShop.buttonGrow = Build.Button("ButtonGrow", agesShop.transform, agesShop.UpgradeAge).gameObject;
            ctrl.agesShop = agesShop;
            ShopTab(ctrl, bar.transform, "Ages", agesShop);
        }

        var buy = Build.Panel("BuyTab", ctrl.transform, false).AddComponent<BuyTabScreen>();
        buy.priceText = Build.Text("TabPrice", buy.transform);
        Build.Button("ButtonBuyTab", buy.transform, buy.Buy);
        Build.Button("ButtonCloseBuyTab", buy.transform, buy.Close);
        ctrl.buyTabScreen = buy;
    }

    static Tab ShopTab(ShopController ctrl, Transform bar, string name, ShopPanel panel)
    {
        var button = Build.Button("Tab" + name, bar, null);
        var tab = button.gameObject.AddComponent<Tab>();
        button.onClick.AddListener(tab.Select);
        ctrl.tabs.Add(new ShopController.ShopTab { name = button.name, panel = panel, button = button.GetComponent<Image>() });
        return tab;
    }

    /// <summary>A shop item: the preview image, and the camera whose child is the spot the mannequin stands on.</summary>
    static T Item<T>(string name, Transform parent) where T : ShopItem
    {
        var item = Build.Panel(name, parent).AddComponent<T>();
        item.skinImage = Build.Panel("Preview", item.transform).AddComponent<RawImage>();
        item.camera = Build.Add<Camera>("Camera", item.transform);
        item.mannequinTarget = Build.Node("Target", item.camera.transform).transform;
        return item;
    }

    static AgesShopItem AgePreview(string name, Transform parent)
    {
        var item = Item<AgesShopItem>(name, parent);
        item.ageName = Build.Text("AgeName", item.transform);
        return item;
    }

    /// <summary>An upgrade row: name, price, the buy button and the level bar (segments cloned by Bar).</summary>
    static void UpgradeRow(Transform parent, string name, System.Type ability)
    {
        var row = Build.Panel(name, parent).AddComponent<UpgradableAbility>();
        row.abilityTypeName = ability.FullName;
        row.levelsPrices = new[] { 100, 200, 300, 400, 500 };   // the inspector's, replaced by the book's
        row.nameText = Build.Text("Name", row.transform, name);
        row.priceText = Build.Text("Price", row.transform);
        row.buyButton = Build.Button("Upgrade" + name, row.transform, row.Upgrade).gameObject;
        row.bar = Build.Panel(name + "Level", row.transform).AddComponent<Bar>();
        row.bar.startBarTile = Build.Image("Segment", row.bar.transform);
        Build.Image("On", row.bar.startBarTile.transform);
    }
}
