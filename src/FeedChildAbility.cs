/*
 * Lets a parent animal feed its children. After birth it tracks the first child's Satiety and
 * shows it as a progress bar each frame. Each Fed call adds Mathf.Infinity to every child's
 * satiety, and every needToFeedTimes calls grow the children. The trigger calls CheckItem and
 * UncheckItem to add and remove nearby children as activators.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequiredAbility(typeof(GrabAbility), typeof(ParentAbility), typeof(MakeChildAbility))]
[Prefix("Кормление", null, PrefixAttribute.PrefixType.Show)]
public class FeedChildAbility : ActiveAbility, IItemChecker
{
	public System.Action<FeedChildAbility> Feed;
	public PlayerTriggerCollider trigger;
	public Sprite feedIcon;
	public int needToFeedTimes = 3;
	/// <summary>
	/// Feedings since the last growth; with needToFeedTimes 3, the third Fed call resets this to 0
	/// and grows the children.
	/// </summary>
	public int feedTimes;
	private bool showProgress;

	private Satiety childSatiety = null;

	private GrabAbility grabAbility;
	private ParentAbility parentAbility;

	public override void AbilityStart()
	{
		base.AbilityStart();
		grabAbility = GetAbility<GrabAbility>();
		parentAbility = GetAbility<ParentAbility>();

		GetAbility<MakeChildAbility>().Done += OnChildsBorn;

		// Without this registration the trigger never calls CheckItem or UncheckItem.
		trigger.itemCheckers.Add(this);
	}

	protected override void Update()
	{
		base.Update();

		// Progress is Value divided by maxValue, for example 5 of 10 gives 0.5, and it is shown
		// only while that satiety is active.
		if (childSatiety != null && childSatiety.active)
			UIController.Instance.ShowProgress(feedIcon, childSatiety.Value / childSatiety.maxValue, 1f, false);
	}

	private void OnChildsBorn()
	{
		// Only the first child's satiety drives the progress bar.
		childSatiety = parentAbility.childs[0].GetAbility<Satiety>();
	}

	public void Fed()
	{
		feedTimes++;

		foreach (ChildAbility item in parentAbility.childs)
		{
			item.GetAbility<Satiety>().Value += Mathf.Infinity;
			Destroy(grabAbility.foodInMouth.gameObject);
		}

		if (feedTimes >= needToFeedTimes)
		{
			feedTimes = 0;
			AllGrowUp();
		}
	}

	private void AllGrowUp()
	{
		parentAbility.GrowChilds();
	}

	public void CheckItem(GameObject item)
	{
		Animal itemAnimal = item.GetComponent<Animal>();

		if (itemAnimal != null)
		{
			ChildAbility itemChild = itemAnimal.GetAbility<ChildAbility>();

			// An animal counts only if its ChildAbility exists and is active.
			if (itemChild != null && itemChild.active)
				AddActivator(item);
		}
	}

	public void UncheckItem(GameObject item)
	{
		RemoveActivator(item);
	}
}
