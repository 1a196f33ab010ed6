/*
 * Reads the "Food" rows of the balance sheet and writes their values straight onto the listed food
 * prefabs, matched by name. Objects created from those prefabs after LoadData get the new values.
 * Nothing is loaded if the sheet id is null or loadFoodParameters is off.
 */
using System;
using System.Collections.Generic;
using BralaRel;
using UnityEngine;

using HutongGames.PlayMaker;

public class CloudHelper : MonoBehaviour
{
	#region Singleton

	private static CloudHelper instance;

	/// <summary>
	/// Only searches the scene and never creates an instance, so it returns null when there is no
	/// CloudHelper.
	/// </summary>
	public static CloudHelper Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<CloudHelper>();
			}

			return instance;
		}
	}

	#endregion

    [Header("Подгрузка значений еды из облака в префабы. Меняет префабы!")]
    public bool loadFoodParameters;
    public List<Food> foodPrefabs;

    [Serializable]
    public class FoodCloudData 
    {
	    public string name;
	    public float health;
	    public float satiety;
	    public bool isSpecial;
        public float eatTime = 3.5f;
    }

    public void LoadData() 
	{
        if (GameManager.balanceSheetId == null)
        {
            return;
        }
        if (loadFoodParameters)
        {
            var data = CloudSheets.ReadSheet<FoodCloudData>(GameManager.balanceSheetId, "Food");
            if (data != null)
                foreach (var e in data)
                {
                    // Find returns the first prefab with this name. Rows with no matching prefab
                    // are skipped, and a later row with the same name overwrites an earlier one.
                    var food = foodPrefabs.Find(o => o.name.Equals(e.name));

                    if (food != null)
                    {
                        food.healthRestore = e.health;
                        food.satietyRestore = e.satiety;
                        food.isSpecial = e.isSpecial;
                        // The sheet's eatTime is stored in the prefab's size field.
                        food.size = e.eatTime;
                    }
                }
        }
	}
}

/// <summary>
/// A name/value row shape, read from the "GameRewards" sheet by GameRewardsController.
/// </summary>
[Serializable]
public class BaseCloudData
{
	public string name;
	public int value;
}
