/*
 * Base component for an animal's abilities. An ability is active only while its list of
 * deactivator objects is empty, and each change to that list re-evaluates the state and calls the
 * OnActivate or OnDeactivate hook. AbilityAwake must run before AbilityStart, because it creates
 * the list that CheckState counts. OnEnable and OnDisable do nothing until AbilityStart has set
 * initialized. Subclasses override the empty collision, trigger, level and cloud-data hooks.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class Ability : MonoBehaviour
{
    private delegate void AbilityEvent();

	/// <summary>
	/// Owning animal. It must be set before AbilityAwake, which compares it with Player.Instance,
	/// and before GetAbility or GetAbilities, which forward to it.
	/// </summary>
	internal Animal animal;

	internal bool playerAbility = false;

    [Header("Ability")]
    public bool disableAbilityItself = true;

	/// <summary>
	/// Any object in this list keeps the ability inactive. AbilityAwake replaces whatever the
	/// inspector holds with an empty list.
	/// </summary>
	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public List<Object> deactivators;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public int level = 0;
    
    /// <summary>
    /// Raised by UpdateLevel. Abilities that called SubscribeForLevelUpdate with this one as source
    /// rerun their own UpdateLevel, which can cascade further.
    /// </summary>
    private event AbilityEvent OnUpdateLevel;

    /// <summary>
    /// True only while CheckState finds no deactivator. OnDisable forces it to false.
    /// </summary>
    public bool active
    {
        get;
        protected set;
    }

    public bool initialized
    {
        get;
        protected set;
    }

    public virtual void AbilityAwake()
	{
		playerAbility = (animal == Player.Instance);

		deactivators = new List<Object>();
	}

	/// <summary>
	/// Applies the initial state even when nothing changed, so one hook runs at start. initialized
	/// is set last, so an OnEnable raised by the SetActive inside ChangeState does not apply the
	/// state a second time.
	/// </summary>
	public virtual void AbilityStart()
	{
        CheckState();
        ChangeState();

        initialized = true;
    }

    protected virtual void OnActivate()
	{

	}

	protected virtual void OnDeactivate()
	{

	}

	protected virtual void CheckState()
	{
		active = (deactivators.Count == 0);
	}

	/// <summary>
	/// Re-applies the state when a started ability's object is enabled again.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (initialized)
		{
			CheckState();
			ChangeState();
		}
	}

	/// <summary>
	/// Only clears active and calls OnDeactivate; the GameObject is already becoming inactive.
	/// </summary>
	protected virtual void OnDisable()
	{
        if (initialized)
        {
            active = false;
            OnDeactivate();
        }
	}

	/// <summary>
	/// ChangeState runs only when active flips. Adding a second deactivator to an already inactive
	/// ability calls no hooks.
	/// </summary>
	protected virtual void UpdateState()
    {
        bool wasActive = active;

        CheckState();

        if (active != wasActive)
        {
            ChangeState();
        }
    }

	protected virtual void ChangeState()
	{
        // With disableAbilityItself, the GameObject's active flag follows the ability's state.
        if (disableAbilityItself)
        {
            gameObject.SetActive(active);
        }

		if (active)
		{
			OnActivate();
		}
		else
		{
			OnDeactivate();
		}
	}

	/// <summary>
	/// Duplicates are ignored, so a source counts once and a single RemoveDeactivator call releases
	/// it.
	/// </summary>
	public void AddDeactivator(Object deactivator)
	{
		if (!deactivators.Contains(deactivator))
		{
			deactivators.Add(deactivator);
			UpdateState();
		}
	}

	/// <summary>
	/// Returns whether the object was registered. The state is rechecked either way.
	/// </summary>
	public bool RemoveDeactivator(Object deactivator)
	{
		bool success = deactivators.Remove(deactivator);
		UpdateState();
		return success;
	}
	
	public virtual void Act()
    {

    }

    public T GetAbility<T>() where T : Ability
    {
        return animal.GetAbility<T>();
    }

    public List<T> GetAbilities<T>() where T : Ability
    {
        return animal.GetAbilities<T>();
    }

    public virtual void UpdateLevel()
    {
        OnUpdateLevel?.Invoke();
    }

    /// <summary>
    /// Call this on the dependent ability: afterwards each UpdateLevel on source also runs this
    /// ability's UpdateLevel.
    /// </summary>
    public void SubscribeForLevelUpdate(Ability source)
    {
        source.OnUpdateLevel += UpdateLevel;
    }
    
    public virtual void AnimalOnControllerColliderHit(ControllerColliderHit hit)
    {

    }

    public virtual void AnimalOnCollisionEnter(Collision col)
    {

    }

    public virtual void AnimalOnCollisionStay(Collision col)
    {

    }

    public virtual void AnimalOnCollisionExit(Collision col)
    {

    }

    public virtual void AnimalOnTriggerEnter(Collider col)
    {

    }

    public virtual void AnimalOnTriggerStay(Collider col)
    {

    }

    public virtual void AnimalOnTriggerExit(Collider col)
    {

    }
    
    /// <summary>
    /// Default for abilities that do not load cloud data: logs an error naming the concrete type.
    /// </summary>
    public virtual void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        Debug.LogError("Подгрузка данных для абилки " + GetType() + " еще не готова! Может напишешь? ;)", this);
    }
}
