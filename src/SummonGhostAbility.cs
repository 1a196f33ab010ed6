/*
 * Keeps an allied ghost present only while the player is at the child age. On start and on every
 * AgeChanged event, a child-age player gets a ghost spawned from a random ally prefab that carries
 * an AgeAbility, and any other age removes and destroys it. The spawned ally is bound to this
 * animal and set to allyGhostAge.
 */
using System.Linq;
using UnityEngine;

[Prefix("Призывание союзника-призрака", "Summon ghost. Для возраста 'ребенок'", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(AgeAbility))]
public class SummonGhostAbility : Ability
{
    public Age allyGhostAge;
    public Age childPlayerAge;

    private AllyAbility ghost;
    private AgeAbility playerAge;

    public override void AbilityStart()
    {
        base.AbilityStart();
        playerAge = GetAbility<AgeAbility>();
        // Without an AgeAbility nothing is subscribed and no ghost ever appears.
        if (playerAge)
        {
            playerAge.AgeChanged += ChangePlayerAge;
            ChangePlayerAge(playerAge);
        }
    }

    private void ChangePlayerAge(AgeAbility age)
    {
        if (playerAge.currentAge == childPlayerAge)
        {
            if (ghost == null)
                SpawnGhost();
            // Checked again because SpawnGhost leaves ghost null when no prefab qualifies.
            if (ghost != null)
                ghost.gameObject.SetActive(true);
        }
        else if (ghost != null)
        {
            // The ally is unregistered before its animal object is destroyed, and the field is
            // cleared so that a later return to child age spawns a new ghost.
            ghost.DeleteAlly(Animal.Side.Ally);
            Destroy(ghost.animal.gameObject);
            ghost = null;
        }
    }

    private void SpawnGhost()
    {
        var candidates = GamePrefabs.Prefabs.allies.Where(o => o.GetComponentInChildren<AgeAbility>() != null).ToArray();
        Bot prefab = ArrayExtensions.RandomItem(candidates);
        if (prefab != null)
        {
            var position = VectorExtensions.RandomizeXZ(animal.animalTransform.position, 5f, 8f);
            Bot bot = Instantiate(prefab, position, Quaternion.identity);
            ghost = bot.GetAbility<AllyAbility>();
            ghost.SetAlly(animal);
            var ghostAge = bot.GetAbility<AgeAbility>();
            ghostAge.Set(allyGhostAge);
        }
        else
        {
            Debug.LogError("Не найден союзник с поддержкой возраста!");
        }
    }
}
