/*
 * Editor-created asset that stores per-project settings, such as music clips, a starting money
 * amount and a cloud table id. Each field carries a Prefix attribute with a display label, an
 * optional description and the Show type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameSettings", menuName = "Game Settings")]
public class GameManagerSettings : ScriptableObject
{
    [Prefix("AngryAnimal", "True если проект — AngryAnimal", PrefixAttribute.PrefixType.Show)]
    public bool isAngryAnimal;
    [Prefix("CloudId", "Id таблицы из гугл таблиц. Ткни лида, чтобы выдал тебе такую", PrefixAttribute.PrefixType.Show)]
    public string cloudId;
    [Prefix("Стартовые деньги Amazon", "Стартовые деньги амазон версии", PrefixAttribute.PrefixType.Show)]
    public int amazonStartMoney;
    [Prefix("Музыка в меню", null, PrefixAttribute.PrefixType.Show)]
    public AudioClip inMenuMusic;
    [Prefix("Музыка в игре", null, PrefixAttribute.PrefixType.Show)]
    public AudioClip inGameMusic;
    [Prefix("Лицензия на музыку", null, PrefixAttribute.PrefixType.Show)]
    public string licensesText;
}
