/*
 * Player animal used as a scene singleton. Instance finds the object lazily, and Awake claims the
 * slot or disables a duplicate. Start deactivates every ability except CustomizeAbillity outside
 * the scene named "game" and sets up the map mark. Update reads the cross-platform input axes into
 * joystick each frame, which MoveAbility reads through Joystick.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;

public class Player : Animal
{
    private static Player instance;

    [SerializeField]
    private AnimationCurve joystickXMoveCurve;
    [SerializeField]
    private Vector3 joystick;
	
	/// <summary>
	/// Синглтон объекта игрока в игре
	/// </summary>
	public static Player Instance
	{
		get
		{
			if (instance == null)
			{
				// Lets Instance be read before any Player's Awake has run.
				instance = (Player)FindObjectOfType(typeof(Player));
			}
			return instance;
		}
	}

	public Vector3 Joystick
	{
		get
		{
			return joystick;
		}
	}

    private void Awake()
    {
        // A duplicate is disabled without calling base.Awake; the log is skipped while a mannequin
        // is being created.
        if (instance != null && instance != this)
        {
            if (!Mannequin.creatingMannequin)
            {
                Debug.Log("There is more than one player in scene! This 'Player' will be disabled.");
            }
            enabled = false;
        }
        else
        {
            instance = this;
            base.Awake();
        }
    }

	protected override void Start()
	{
		base.Start();
		// The scene name must match "game" exactly, as Equals is case-sensitive.
		if (!SceneManager.GetActiveScene().name.Equals("game"))
		{
			foreach (var ability in abilities)
			{
				if ((ability as CustomizeAbillity) == null)
				{
					ability.AddDeactivator(this);
				}
			}
		}
		if (mapMark != null && MapController.Instance != null)
		{
			if (MapLegendController.Instance != null && MapLegendController.Instance.HasType(LegendPointType.Player))
			{
				Destroy(mapMark);
				// The existing mark is replaced by a legend mark placed one unit below the map
				// camera height.
				MapLegendController.Instance.CreateMapMark(LegendPointType.Player, transform, MapController.Instance.cameraHeight - 1f);
				mapMarkTransform = mapMark.transform;
			}
			else
			{
				mapMarkTransform.position = transform.position.XZ(MapController.Instance.cameraHeight);
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		joystick.x = CrossPlatformInputManager.GetAxis("Horizontal");
		joystick.y = CrossPlatformInputManager.GetAxis("Vertical");
		joystick.z = CrossPlatformInputManager.GetAxis("Forward");
		// Only the horizontal axis is remapped through the curve; vertical and forward stay raw.
		joystick.x = joystickXMoveCurve.Evaluate(joystick.x);
	}
}
