/*
 * ScriptableObject asset that holds a bot type with its base damage, health and speed coefficient.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DefaultBot")]
public class DefaultBot : ScriptableObject
{
    public Bot.BotType type;
    public float damage;
    public float health;
    public float speedCoefficient;
}
