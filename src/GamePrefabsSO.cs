/*
 * GamePrefabsSO is a project asset, created from the asset menu, that holds the shared prefabs and
 * settings the game spawns from. Several fields carry RequiredAbility, which ties them to the
 * abilities that need them. The Prefix attributes give each field an inspector label.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GamePrefabs", menuName = "Game prefabs")]
public class GamePrefabsSO : ScriptableObject
{
    [Prefix("Префабы союзников")] [RequiredAbility(typeof(GetAllysAbility), typeof(SpawnAlliesAbility),
        typeof(MakeChildAbility))]
    public Bot[] allies;

    [Prefix("Партиклы создания детей")] [RequiredAbility(typeof(MakeChildAbility))]
    public GameObject makeChildParticles;

    [Prefix("Префаб яйца")] [RequiredAbility(typeof(MakeChildAbility))]
    public GameObject egg;

    [Prefix("Партиклы роста детей")]
    public GameObject childGrowUpParticles;

    [Prefix("Использовать кровь")]
    public bool useBlood;

    [Prefix("Партиклы крови")]
    public GameObject[] bloodParticles;

    [Prefix("Метка карты")]
    public GameObject mapMark;
    
    [Prefix("Камера для магазина")]
    public GameObject mannequinCamera;
    
    [Prefix("Бар здоровья противников")]
    public Canvas canvasHealthBar;

    [Prefix("Маска для падений объектов")]
    public LayerMask onDeathFallLayerMask;

    [Prefix("Контейнер вейпоинтов автомобилей")]
    public Transform carPointsContainer;
    public Transform[] carPoints;
}
