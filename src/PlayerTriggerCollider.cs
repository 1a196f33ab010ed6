using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a list of objects inside this trigger and passes each enter and exit to every registered
/// IItemChecker; AttackAbility reads the list to find targets.
/// </summary>
public class PlayerTriggerCollider : MonoBehaviour
{
    public List<GameObject> collidedObjects;

    [SerializeField]
    public List<IItemChecker> itemCheckers;

    private void Awake()
    {
        if (itemCheckers == null)
            itemCheckers = new List<IItemChecker>();
    }

    public void OnTriggerEnter(Collider col)
    {
        // A repeated enter adds the object once, but checkers are still told every time.
        if (!collidedObjects.Contains(col.gameObject))
        {
            collidedObjects.Add(col.gameObject);
        }

        for (int i = 0; i < itemCheckers.Count; i++)
        {
            itemCheckers[i].CheckItem(col.gameObject);
        }
    }

    public void OnTriggerExit(Collider col)
    {
        // Checkers are told of every exit, whether or not the object was in the list.
        collidedObjects.Remove(col.gameObject);

        for (int i = 0; i < itemCheckers.Count; i++)
        {
            itemCheckers[i].UncheckItem(col.gameObject);
        }
    }
}
