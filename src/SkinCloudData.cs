/*
 * Serializable record of a skin's name, stats, price and description.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class SkinCloudData
{
	public string name;
	public int bonusStats;
	public int maxStats;
	public int price;
	public string description;
}
