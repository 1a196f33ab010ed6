/*
 * Pounce attack on a nearby creature. A coroutine rescans once per second for the closest living,
 * non-neutral Bot within the size limit and shows the button only while one exists. Act confirms
 * an unobstructed ray to it, pays endurance and starts HuntProcess, which pulls the animal toward
 * the target every fixed step, drains endurance, damages on contact and passes edible prey to
 * GrabAbility. Every end of a pounce goes through StartChecking, which clears active and resumes
 * scanning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequiredAbility(typeof(AttackAbility))]
[Prefix("Рывок", "Hunt attack")]
[UsesAnimation("specialAttack", "")]
public class HuntAbility : ActiveAbility
{
    [HideInInspector]
    public Coroutine showEnemiesHealthCoroutine;
    public float[] perLevelMultiplier;
    public float huntRadius = 2f;
    public float damage = 100f;
    public float damageMultiplier = 1f;
    public float enduranceCost = 25;
    public float perLevelDamageBonus = 0;
    /// <summary>
    /// Максимальный размер существа на которое можно напасть
    /// </summary>
    public float maximumEnemySize = 2;
    public LayerMask enemyMask;
    public float baseCooldown = 20f;
    public float perLevelCoolDownBonus = -1f;
    /// <summary>
    /// Список тэгов, игнорируемых существ, нельзя напасть
    /// </summary>
    public List<string> ignoredTags;

    public System.Action Attack;
    public System.Action<HuntAbility, Health> Attacked;
    public System.Action<Animal> Kill;

    private Vector3 jumpVector;
    private Endurance endurance;
    private MoveAbility moveAbility;
    private GrabAbility grabAbility;
    private Coroutine checkingHuntCoroutine, jumpCoroutine;
    private float jumpedTime, flyToTargetTime;
    private Transform animalTransform;
    private Bot nearBotTarget;
    private AttackAbility attackAbility;
    private Vector3 vecUp = Vector3.up;

    /// <summary>
    /// These yield instructions are created once and reused by the loops below, instead of a new
    /// one being allocated per iteration.
    /// </summary>
    private YieldInstruction yi = new WaitForSeconds(1f);
    private YieldInstruction yiFrame = new WaitForFixedUpdate();
    private YieldInstruction yiPause = new WaitForSeconds(0.2f);

    public override void AbilityAwake()
    {
        // Set before the base call, so base.AbilityAwake already sees the changed flag.
        disableAbilityItself = false;
        base.AbilityAwake();
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        endurance = GetAbility<Endurance>();
        grabAbility = GetAbility<GrabAbility>();
        moveAbility = GetAbility<MoveAbility>();
        animalTransform = animal.transform;
        // The ability adds its own deactivator at start. Act removes it only for the length of a
        // pounce, and the pounce's ending paths add it back.
        AddDeactivator(this);
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (moveAbility)
        {
            // Blocks movement while the pounce runs; OnDeactivate removes the same deactivator.
            moveAbility.AddDeactivator(this);
        }
        animal.collisionCheckers.Add(this);
        jumpedTime = Time.time;
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (moveAbility)
        {
            moveAbility.RemoveDeactivator(this);
        }
        animal.collisionCheckers.Remove(this);
    }

    protected override void UpdateState()
    {
        base.UpdateState();
        // This runs only in a scene named game, in any letter case. The button starts hidden, and
        // the null check makes sure the radius scan is started just once.
        if (SceneManager.GetActiveScene().name.ToLower().Equals("game"))
        {
            SetButtonActive(false);
            if (checkingHuntCoroutine == null)
            {
                checkingHuntCoroutine = StartCoroutine(CheckRadiusCoroutine());
            }
        }
    }

    public override void Act()
    {
        if (active)
        {
            HuntAct();
        }
        else
        {
            // Resets the flight clock so each new pounce gets its full one-second window.
            flyToTargetTime = 0;
            // A pounce needs both enough endurance and a target picked by the last scan; otherwise
            // Act does nothing.
            if (endurance.Value >= enduranceCost && nearBotTarget != null)
            {
                if (Attack != null)
                {
                    Attack();
                }
                RaycastHit hit;

                Vector3 direction = (nearBotTarget.transform.position - animalTransform.position).normalized;

                // Line-of-sight check starts 0.05 above the pivot and reaches (huntRadius + 1) *
                // 2, which is 6 units at the default radius of 2. The pounce goes ahead only if
                // the first collider hit belongs to the chosen target.
                if (Physics.Raycast(animalTransform.position + animalTransform.up * 0.05f, direction, out hit, (huntRadius + 1) * 2))
                {
                    if (hit.collider != null)
                    {
                        Bot hunted = hit.collider.GetComponentInChildren<Bot>();
                        if (hunted && hunted.Equals(nearBotTarget))
                        {
                            endurance.Value -= enduranceCost;

                            animalTransform.LookAt(nearBotTarget.transform);
                            foreach (var animator in animal.animators)
                            {
                                animator.SetTrigger("jump");
                                animator.SetFloat("moveForward", 0);
                            }

                            // The own deactivator is removed and active is set before HuntAct, so
                            // the pounce runs with the ability switched on.
                            RemoveDeactivator(this);
                            active = true;

                            HuntAct();
                        }
                    }
                }
            }
        }
    }

    public override void AnimalOnCollisionEnter(Collision col)
    {
        if (active)
        {
            // On any contact mid-pounce, the animal keeps its facing but takes the first contact
            // normal as its up, then switches itself off.
            animalTransform.LookAt(animalTransform.forward + animalTransform.up + animalTransform.position, col.contacts[0].normal);
            AddDeactivator(this);
        }
    }

    private void HuntAct()
    {
        if (Attack != null)
        {
            Attack();
        }
        // The scan is stopped because it clears nearBotTarget on every pass, while HuntProcess
        // reads that target on every step. Any earlier jump is stopped so that only one runs.
        if (checkingHuntCoroutine != null)
        {
            StopCoroutine(checkingHuntCoroutine);
        }
        if (jumpCoroutine != null)
        {
            StopCoroutine(jumpCoroutine);
        }
        jumpCoroutine = StartCoroutine(HuntProcess());
    }

    IEnumerator HuntProcess()
    {
        //jump
        while (true)
        {
            // A zero delta time means the game is paused; the loop then waits 0.2 s instead of a
            // fixed step.
            var pause = Time.deltaTime == 0;
            // Each step moves 10 * deltaTime of the remaining gap, for example 20% at 0.02 s, so
            // the approach slows as it closes in.
            animalTransform.position = Vector3.Lerp(animalTransform.position, nearBotTarget.transform.position, 10 * Time.deltaTime);
            // Flight drains enduranceCost per second, so with the default of 25 a full second
            // costs another 25 on top of the upfront payment.
            endurance.Value -= enduranceCost * Time.deltaTime;
            flyToTargetTime += Time.deltaTime;
            // The pounce continues only while flight time is under one second and endurance is
            // left; otherwise the timeout branch ends it.
            if (flyToTargetTime < 1f && endurance.Value > 0)
            {
                // A squared distance under 0.25 means the animal is within 0.5 units of the
                // target's position.
                if ((animalTransform.position - nearBotTarget.transform.position).sqrMagnitude < 0.25f)
                {//hit enemy
                    active = false;
                    Health nearBotTargetHealth = nearBotTarget.GetAbility<Health>();
                    if (nearBotTargetHealth)
                    {
                        // ApplyDamage reports whether the hit was fatal, and that decides whether
                        // the Kill callback fires.
                        var killed = nearBotTargetHealth.ApplyDamage(this, "attacked by " + animal.name, damage * damageMultiplier);
                        if (Attacked != null)
                        {
                            Attacked(this, nearBotTargetHealth);
                        }
                        if (killed)
                        {
                            if (Kill != null)
                            {
                                Kill(nearBotTargetHealth.animal);
                            }
                        }

                        // Edible prey is handed to GrabAbility, and the coroutine ends here
                        // instead of running the shared reset below.
                        Food food = Food.Check(nearBotTarget.gameObject);
                        if (food && !food.cantEatThis)
                        {
                            grabAbility.CheckItem(nearBotTarget.gameObject);
                            grabAbility.Act();

                            AddDeactivator(this);
                            StartChecking();
                            yield break;
                        }
                    }
                    AddDeactivator(this);
                    StartChecking();
                }
                yield return pause ? yiPause : yiFrame;
            }
            else
            {//fly timeout
                AddDeactivator(this);
                StartChecking();
                yield break;
            }
        }
    }

    /// <summary>
    /// Shared exit of a pounce: it clears a pending jump trigger so it cannot fire later, clears
    /// active, restarts the scan and stops the jump coroutine.
    /// </summary>
    private void StartChecking()
    {
        animal.animators.ForEach((animator) =>
        {
            animator.ResetTrigger("jump");
        });
        active = false;
        if (checkingHuntCoroutine != null)
        {
            StopCoroutine(checkingHuntCoroutine);
        }
        checkingHuntCoroutine = StartCoroutine(CheckRadiusCoroutine());
        if (jumpCoroutine != null)
        {
            StopCoroutine(jumpCoroutine);
        }
    }

    /// <summary>
    /// The target is rebuilt from scratch on each pass, so it is null while food is carried, during
    /// a pounce, or when endurance is below the cost.
    /// </summary>
    IEnumerator CheckRadiusCoroutine()
    {
        while (true)
        {
            nearBotTarget = null;
            Bot checkedBot;
            float minimalDistance = -1f;

            // если за едой, не рассматриваем враждебных существ
            if (grabAbility.foodInMouth == null && !active && endurance.Value >= enduranceCost)
            {
                // поиск существ рядом
                RaycastHit[] hits = Physics.SphereCastAll(animalTransform.position + (animalTransform.forward * 2)/* с упреждением */, huntRadius, vecUp, huntRadius, enemyMask);
                // The sweep is centred 2 units ahead of the animal, has radius huntRadius, moves
                // huntRadius upward and is filtered by enemyMask.
                foreach (var hit in hits)
                {
                    checkedBot = hit.collider.GetComponent<Bot>();
                    // A candidate must be a Bot no larger than maximumEnemySize, alive, not
                    // neutral and without an ignored tag.
                    if (checkedBot && checkedBot.size <= maximumEnemySize && checkedBot.GetAbility<Health>().Value > 0 && checkedBot.side != Animal.Side.Neutral && !ignoredTags.Contains(checkedBot.tag))
                    {
                        var distance = (animalTransform.position - checkedBot.transform.position).sqrMagnitude;
                        // -1 marks that no candidate has been found yet. Squared distances keep
                        // the same order as real distances, so the nearest bot still wins.
                        if (minimalDistance == -1 || minimalDistance > distance)
                        {
                            minimalDistance = distance;
                            nearBotTarget = checkedBot;
                        }
                    }
                }
            }

            SetButtonActive(nearBotTarget != null);

            yield return yi;
        }
    }

    private void SetButtonActive(bool isActive)
    {
        if (button != null)
        {
            button.gameObject.SetActive(isActive);
            button.interactable = isActive;
        }
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        if (playerAbility)
        {
            // Player only: the radius is twice the level's entry, so 1.5 gives 3.
            huntRadius = perLevelMultiplier[level] * 2;
        }
    }

    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        // Cloud data overrides the inspector values: baseLevel becomes damage and regeneration
        // becomes the base cooldown.
        damage = data.baseLevel;
        perLevelDamageBonus = data.perLevelBonus;
        baseCooldown = data.regeneration;
        perLevelCoolDownBonus = data.perLevelRegenerationBonus;
    }
}
