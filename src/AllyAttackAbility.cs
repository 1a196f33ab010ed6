/*
 * Stores a base attack and a per-level bonus for allies, both copied from cloud ability data.
 */
using UnityEngine;

[Prefix("Атака союзников", "Ally's Attack")]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class AllyAttackAbility : Ability
{

    public float baseAttack = 0;
    public float perLevelBonus = 0;

    public override void ApplyCloudData(Animal.CloudAbilitiesData data) {
        baseAttack = data.baseLevel;
        perLevelBonus = data.perLevelBonus;
    }
}
