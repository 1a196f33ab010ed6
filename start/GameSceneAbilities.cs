// The player's moving and needs abilities beyond the stats (sprint, long jump with its fatigue and flight
// distance, regeneration, howl), and their HUD controls: the forward/back hold buttons, the sprint hold
// button, the long jump button and the cooldown overlays the abilities' code looks for. JumpAbility pushes a
// Rigidbody-moved animal (and says to use the long jump), so it takes the long jump's place in the rigidbody
// variant, where the player has a body instead of its CharacterController (which the long jump moves).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The rigidbody variant (settings.json "rigidbodyBody"): the player jumps by JumpAbility.</summary>
    public static bool RigidbodyBody = ReadSetting("rigidbodyBody");

    /// <summary>The abilities as child objects of the player (BuildPlayer calls this for both scenes).</summary>
    static void PlayerAbilities(GameObject player)
    {
        var sprint = Ability<SprintAbility>(player, "Sprint");
        sprint.enduranceDecrease = 10f;
        // It switches its button back on in its Update (enough endurance), so its object stays on.
        sprint.disableAbilityItself = false;
        sprint.perLevelSpeedMultipliers = new[] { 1.8f, 1.9f, 2f, 2.1f, 2.2f, 2.3f };

        if (RigidbodyBody)
            Ability<JumpAbility>(player, "Jump").perLevelMultiplier = new[] { 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f };
        else
            Ability<LongJumpAbility>(player, "LongJump").jumpKoef = 2f;
        var fatigue = Ability<FatigueAbility>(player, "Fatigue");
        fatigue.perLevelStats = new[] { 20f, 18f, 16f, 14f, 12f, 10f };
        fatigue.currentFatigue = 20f;
        Ability<FlightDistanceAbility>(player, "FlightDistance").perLevelStats = new[] { 0.25f, 0.3f, 0.35f, 0.4f, 0.45f, 0.5f };

        var regeneration = Ability<RegenerationAbility>(player, "Regeneration");
        regeneration.regenSpeed = 1f;
        regeneration.refreshTime = 1f;   // heals each second (its class would say every 2 s)
        regeneration.perLevelRegenerationSpeed = new[] { 1f, 1.5f, 2f, 2.5f, 3f, 3.5f };

        Ability<HowlAbility>(player, "Howl").buttonSprite = Build.Sprite("Howl");
    }

    /// <summary>
    /// Under the HUD's Controls panel (hidden while asleep): the forward/back buttons feeding the walking
    /// axis, the sprint and long jump buttons, and the cooldown overlays.
    /// </summary>
    static void AbilityControls(Player player, Transform controls)
    {
        var additional = Build.Panel("AdditionalControls", controls).AddComponent<AdditionalControls>();
        // The walking player moves on the stick's Vertical axis; flying and swimming take Forward.
        additional.axisName = "Vertical";
        var forward = Build.Button("ButtonForward", additional.transform, null).gameObject.AddComponent<ControlsButton>();
        forward.forward = true;
        Build.Button("ButtonBack", additional.transform, null).gameObject.AddComponent<ControlsButton>();

        var sprint = player.GetComponentInChildren<SprintAbility>(true);
        sprint.button = Build.Button("ButtonSprint", controls, null);
        var hold = sprint.button.gameObject.AddComponent<ControlsButton>();
        hold.PointerDown = (data, button) => sprint.Enable();
        hold.PointerUp = (data, button) => sprint.Disable();
        sprint.forwardButton = forward;

        var longJump = player.GetComponentInChildren<LongJumpAbility>(true);
        if (longJump != null)
        {
            longJump.jumpButton = Build.Button("ButtonLongJump", controls, longJump.Act);
            Cooldown(longJump.jumpButton);
        }

        // The overlays the abilities' code drives: SuperAttack starts its timer itself; the howl only scales it,
        // so its button starts the 60 s cooldown after the howl.
        var superAttack = player.GetComponentInChildren<SuperAttackAbility>(true);
        if (superAttack != null) Cooldown(superAttack.button);
        var howl = player.GetComponentInChildren<HowlAbility>(true);
        var howlCooldown = Cooldown(howl.button);
        howl.button.onClick.AddListener(() => howlCooldown.SetTimer(60f));
    }

    /// <summary>The cooldown overlay: a filled image child of the button, driven by btnCd.</summary>
    static btnCd Cooldown(Button button)
    {
        var image = Build.Image("Cooldown", button.transform);
        image.type = Image.Type.Filled;
        image.fillAmount = 0f;
        return image.gameObject.AddComponent<btnCd>();
    }
}
