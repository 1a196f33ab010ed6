/// <summary>
/// Stores a base health and a per-level bonus for allies, both overwritten from cloud ability data
/// by ApplyCloudData.
/// </summary>
[Prefix("Здоровье союзников", "Ally's Healh")]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class AllyHealthAbility : Ability
{
    public float baseHealth;
    public float perLevelBonus;

    public override void ApplyCloudData(Animal.CloudAbilitiesData data) {
        baseHealth = data.baseLevel;
        perLevelBonus = data.perLevelBonus;
    }
}
