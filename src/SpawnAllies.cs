/*
 * The charge bar for spawning allies. It starts empty, and SpawnAlliesAbility becomes usable when
 * it is full.
 */
using UnityEngine;
using UnityEngine.UI;

[Prefix("Бар союзников", "Для AngryAnimals", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(SpawnAlliesAbility))]
public class SpawnAllies : StatAbility
{
    public override void AbilityStart()
    {
        base.AbilityStart();
        Value = 0;
    }
}
