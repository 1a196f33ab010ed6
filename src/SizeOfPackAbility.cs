/*
 * Holds a cap on allies that grows with level, plus a count of allies spawned; the base and
 * per-level figures come from cloud data.
 */
using UnityEngine;

[Prefix("Базовый размер стаи", "Size of Pack")]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class SizeOfPackAbility : Ability
{
    public int spawned = 0;
    public int additionalAllies = 5;
    public int perLevelBonus = 1;

    public int MaxAllies
    {
        get
        {
            // Base 5, bonus 1 and level 3 give 8.
            return additionalAllies + perLevelBonus * level;
        }
    }

    public override void ApplyCloudData(Animal.CloudAbilitiesData data) {
        // The casts truncate, so 2.9 becomes 2.
        additionalAllies = (int)data.baseLevel;
        perLevelBonus = (int) data.perLevelBonus;
    }

}
