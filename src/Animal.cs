/*
 * Animal is the shared base for the player and bots. Awake caches components, computes a size and
 * runs InitializeAbilities. That method binds every child Ability to this animal, applies optional
 * cloud balance rows and then wakes the abilities. Start tells a lobby scene (any active scene not
 * named "game") from a game scene: in the lobby only CustomizeAbillity components are woken and
 * started, and move setup is skipped. Ability lookups go through a type-keyed cache that fills
 * lazily. Physics and trigger callbacks are forwarded to every ability in collisionCheckers.
 */
using System;
using System.Collections.Generic;
using GameCore;
using BralaRel;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// Base class for player and bots
public class Animal : MonoBehaviour
{
    [Serializable]
    public class CloudAbilitiesData
    {
        public string name;
        public float baseLevel;
        public float perLevelBonus;
        public float regeneration;
        public float perLevelRegenerationBonus;
    }

    public enum Side
    {
        Ally,
        Neutral,
        Enemie
    }

    [Header("Использовать данные из облака (лист по имени + Abilities)")]
    public bool useCloudData;

    public Side side;
    public float size = 0;

    [HideInInspector] public List<Ability> abilities = new List<Ability>();
    /// <summary>
    /// Cache of abilities keyed by type; it starts with each ability's exact runtime type, and
    /// lookups by base type are added on first hit.
    /// </summary>
    protected Dictionary<Type, Ability> abilitiesDictionary;
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    internal List<Animator> animators;

    [HideInInspector] public Rigidbody rb;
    private Collider collider;
    [HideInInspector] public CharacterController cc;

    [HideInInspector] public Transform animalTransform;
    public Vector3 gravity;
    public bool useGravity = true;
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public List<Ability> collisionCheckers;

    public GameObject mapMark;
    protected Transform mapMarkTransform;

    protected virtual void Awake()
    {
        animalTransform = transform;
        animators = new List<Animator>(GetComponentsInChildren<Animator>());
        rb = GetComponentInChildren<Rigidbody>();
        cc = GetComponent<CharacterController>();
        CalculateSize();
        InitializeAbilities();
    }

    protected virtual void Start()
    {
        bool inLobby = !SceneManager.GetActiveScene().name.Equals("game");
        collider = GetComponent<Collider>();
        if (!inLobby)
        {
            // Move setup runs in Start, after every ability has been woken in Awake.
            SetMoves();
        }
        foreach (Ability ability in abilities)
        {
            // In the lobby, non-customize abilities were already deactivated by
            // InitializeAbilities and are not started.
            if (!inLobby || ability as CustomizeAbillity)
            {
                ability.AbilityStart();
            }
        }

        if (mapMark != null)
        {
            mapMarkTransform = mapMark.transform;
        }
    }

    private void SetMoves()
    {
        List<BaseMoveAbility> mAbilities = this.GetAbilities<BaseMoveAbility>();
        ChangeMoveTypeAbility type = this.GetAbility<ChangeMoveTypeAbility>();
        if (type != null)
        {
            // This branch expects at least one BaseMoveAbility, since it hands over the first one
            // found.
            type.ChangeMoveType(mAbilities[0]);
        }
        else
        {
            for (int i = 1; i < mAbilities.Count; i++)
            {
                // Without a ChangeMoveTypeAbility, every move ability after the first deactivates
                // itself, so only the first can become active.
                mAbilities[i].AddDeactivator(mAbilities[i]);
            }
        }
    }

    protected virtual void CalculateSize()
    {
        // A nonzero size set in the inspector is kept. Otherwise renderer bound diagonals are
        // summed and scaled by each animator's x scale. For example, bounds of magnitude 1 and 2
        // give 3, and one animator at scale 0.5 makes it 1.5.
        if (size == 0)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                size += renderer.bounds.size.magnitude;
            }

            animators.ForEach(animator => size *= animator.transform.localScale.x);
        }
    }

    protected virtual void InitializeAbilities()
    {
        collisionCheckers = new List<Ability>();
        abilities = new List<Ability>(GetComponentsInChildren<Ability>());
        bool inLobby = !SceneManager.GetActiveScene().name.Equals("game");

        foreach (Ability ability in abilities)
        {
            // The owner is set before cloud data and AbilityAwake run, so both can use animal.
            ability.animal = this;
        }

        if (useCloudData)
        {
            try
            {
                // Cloud loading errors are only logged, and the abilities go on with their
                // serialized values.
                LoadCloudData();
            }
            catch (Exception e)
            {
                Debug.Log("Данные из облака не подгружены! " + e);
            }
        }

        abilitiesDictionary = new Dictionary<Type, Ability>();
        foreach (Ability ability in abilities)
        {
            // When two abilities share a type, the first in hierarchy order is the one cached.
            if (!abilitiesDictionary.ContainsKey(ability.GetType()))
            {
                abilitiesDictionary.Add(ability.GetType(), ability);
            }
        }

        foreach (Ability ability in abilities)
        {
            if (inLobby && (!(ability as CustomizeAbillity)))
            {
                ability.gameObject.SetActive(false);
            }
            else
            {
                // Outside the lobby every ability is woken; in the lobby only customize abilities
                // are, and the rest are switched off.
                ability.AbilityAwake();
            }
        }
    }

    public T GetAbility<T>() where T : Ability
    {
        if (abilitiesDictionary.TryGetValue(typeof(T), out Ability ability))
        {
            return ability as T;
        }

        foreach (Ability a in abilities)
        {
            try
            {
                // A cast to an unrelated type throws InvalidCastException, which is swallowed, so
                // the loop goes on to the next ability. The first match is cached under typeof(T)
                // for later calls.
                T abil = (T)a;
                if (abil != null)
                {
                    abilitiesDictionary.Add(typeof(T), abil);
                    return abil;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        return null;
    }
    
    public Ability GetAbility(Type abilityType)
    {
        if (abilitiesDictionary.TryGetValue(abilityType, out Ability ability))
        {
            return ability;
        }

        foreach (Ability a in abilities)
        {
            try
            {
                // The fallback matches an ability whose class declares abilityType among its
                // public nested types, and caches that ability under the nested type.
                List<Type> types = new List<Type>(a.GetType().GetNestedTypes());
                if (types.Contains(abilityType))
                {
                    abilitiesDictionary.Add(abilityType, a);
                    return a;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        return null;
    }

    public List<T> GetAbilities<T>() where T : Ability
    {
        // Results are not cached; every call walks all abilities in hierarchy order.
        List<T> list = new List<T>();
        foreach (Ability abillity in abilities)
        {
            try
            {
                T abil = (T)abillity;
                if (abil != null)
                {
                    list.Add(abil);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        return list;
    }

    protected virtual void Update()
    {
        if (mapMark != null)
        {
            if (mapMarkTransform == null)
            {
                // The transform is cached here if the mark was assigned after Start ran.
                mapMarkTransform = mapMark.transform;
            }

            mapMarkTransform.position = animalTransform.position.XZ(mapMarkTransform.position);
            mapMarkTransform.eulerAngles = animalTransform.eulerAngles.Y();
        }
    }

    protected virtual void FixedUpdate()
    {
        if (cc != null)
        {
            if (useGravity)
            {
                // With a CharacterController, gravity is accumulated by hand and passed to Move
                // each step. With Physics.gravity (0,-9.81,0) and a 0.02 step, it grows by -0.1962
                // per step. It returns to zero once the controller reports it is grounded.
                gravity += Physics.gravity * Time.deltaTime;
                if (cc.enabled)
                    cc.Move(gravity);
                if (cc.isGrounded)
                {
                    gravity = Vector3.zero;
                }
            }
        }
        else if (rb != null)
        {
            // A Rigidbody-driven animal uses Unity's built-in gravity instead, switched by the
            // same flag.
            rb.useGravity = useGravity;
        }
    }

    protected virtual void LoadCloudData()
    {
        if (GameManager.balanceSheetId == null)
        {
            return;
        }

        // The sheet name is the object name without Unity's "(Clone)" suffix plus "Abilities", so
        // "Wolf(Clone)" reads "WolfAbilities".
        CloudAbilitiesData[] data = CloudSheets.ReadSheet<CloudAbilitiesData>(GameManager.balanceSheetId, name.Replace("(Clone)", string.Empty) + "Abilities");
        if (data != null)
        {
            foreach (CloudAbilitiesData cloudAbilityData in data)
            {
                // Rows whose name matches no ability are skipped.
                Ability ability = abilities.Find(o => o.name.Equals(cloudAbilityData.name));
                if (ability != null)
                    ability.ApplyCloudData(cloudAbilityData);
            }
        }
        else
        {
            Debug.Log("Ошибка загрузки абилок из облака");
        }
    }

    protected virtual void OnDestroy()
    {
        // The map mark belongs to the animal and is destroyed along with it.
        Destroy(mapMark);
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Each registered checker gets the callback in list order; null entries are skipped. This
        // callback only comes from CharacterController moves.
        for (int i = 0; i < collisionCheckers.Count; i++)
        {
            if (collisionCheckers[i] != null)
            {
                collisionCheckers[i].AnimalOnControllerColliderHit(hit);
            }
        }
    }

    protected virtual void OnCollisionEnter(Collision col)
    {
        for (int i = 0; i < collisionCheckers.Count; i++)
        {
            if (collisionCheckers[i] != null)
            {
                collisionCheckers[i].AnimalOnCollisionEnter(col);
            }
        }
    }
    protected virtual void OnCollisionStay(Collision col)
    {
        for (int i = 0; i < collisionCheckers.Count; i++)
        {
            if (collisionCheckers[i] != null)
            {
                collisionCheckers[i].AnimalOnCollisionStay(col);
            }
        }
    }
    protected virtual void OnCollisionExit(Collision col)
    {
        for (int i = 0; i < collisionCheckers.Count; i++)
        {
            if (collisionCheckers[i] != null)
            {
                collisionCheckers[i].AnimalOnCollisionExit(col);
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider col)
    {
        for (int i = 0; i < collisionCheckers.Count; i++)
        {
            if (collisionCheckers[i] != null)
            {
                collisionCheckers[i].AnimalOnTriggerEnter(col);
            }
        }
    }

    protected virtual void OnTriggerStay(Collider col)
    {
        for (int i = 0; i < collisionCheckers.Count; i++)
        {
            if (collisionCheckers[i] != null)
            {
                collisionCheckers[i].AnimalOnTriggerStay(col);
            }
        }
    }

    protected virtual void OnTriggerExit(Collider col)
    {
        for (int i = 0; i < collisionCheckers.Count; i++)
        {
            if (collisionCheckers[i] != null)
            {
                collisionCheckers[i].AnimalOnTriggerExit(col);
            }
        }
    }
}
