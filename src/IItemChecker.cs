using UnityEngine;

/// <summary>
/// An ability that PlayerTriggerCollider tells about objects entering and leaving its trigger.
/// </summary>
public interface IItemChecker
{
    void CheckItem(GameObject item);

    void UncheckItem(GameObject item);
}
