/*
 * Drives a top-down map camera: a two-finger pinch changes its orthographic size and a one-finger
 * drag pans it. Every frame the size and position are clamped so the view stays inside the
 * rectangle set by two corner transforms. Initialize must run before Update can pan, since it
 * caches the camera transform and computes maxZoom. It then centers the camera on the player
 * through OnOpen. Enabling and disabling the map object send analytics events.
 */
using UnityEngine;
using System;

public class MapController : MonoBehaviour
{
	static MapController instance;

	public float camSpanSpeed = 2;
	public float perspectiveZoomSpeed = 0.5f;
	public float orthoZoomSpeed = 0.5f;
	public float minZoom;
	[NonSerialized]
	public float maxZoom;
	public Transform clampCamLeftBottom;
	public Transform clampCamRightTop;

	public Camera mapCamera;

	internal float cameraHeight;

	float screenWidth = 20;

	RectTransform rect;
	Transform mapCameraTransform;
	Vector3 mouseStartPos;

	[NonSerialized]
	bool initialized;

	#region properties

	public static MapController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<MapController>();
			}
			return instance;
		}
	}
	#endregion


	public void Awake()
	{
		if (instance == null ||
			instance != this)
		{
			instance = this;
		}
	}

	public void Initialize()
	{
		if (initialized)
			return;

		if (instance == null ||
			instance != this)
		{
			instance = this;
		}

		rect = GetComponent<RectTransform>();
		RecalculateSettings();
		
		initialized = true;

		mapCameraTransform = mapCamera.transform;
		// Runs after initialized is set and the camera transform is cached, since OnOpen does
		// nothing before that.
		OnOpen();
	}

	public void RecalculateSettings()
	{
		screenWidth = Screen.width * 0.1f;
		// Half the shorter side of the clamp rectangle, so a fully zoomed-out view still fits.
		// Example: corners 100 apart in x and 60 in z give 30.
		maxZoom = Mathf.Min(Mathf.Abs(clampCamRightTop.position.x - clampCamLeftBottom.position.x), Mathf.Abs(clampCamRightTop.position.z - clampCamLeftBottom.position.z)) / 2f;
		cameraHeight = mapCamera.transform.position.y - (mapCamera.nearClipPlane * 2f);
	}

	public float GetMapCameraHeight()
	{
		// Recomputed on each call, so the height follows the camera's current position and near
		// clip plane.
		RecalculateSettings();
		return cameraHeight;
	}

	public void OnOpen()
	{
		if (initialized)
		{
			// Places the camera from the player's position. Update then clamps it into bounds
			// before Render draws a frame at once.
			mapCameraTransform.position = Player.Instance.transform.position.XZ(mapCameraTransform.position);
			Update();
			mapCamera.Render();
		}
	}

	void OnEnable()
	{
		MonoSingleton<AnalyticsPack.Analytics>.Instance.events.SendEventByName("Enter Map");
	}

	void OnDisable()
	{
		MonoSingleton<AnalyticsPack.Analytics>.Instance.events.SendEventByName("Close Map");
	}

	void Update()
	{
		// Touch up/down -> zoom
		if (Input.touchCount == 2)
		{
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

			// Positive when the fingers move closer, so pinching in grows the size and zooms out.
			// Example: fingers 200 apart, then 180, give a difference of 20, and the size grows by
			// 10 at speed 0.5.
			float difference = prevMagnitude - currentMagnitude;

			mapCamera.orthographicSize += difference * orthoZoomSpeed;
		}
		else if (Input.touchCount == 1)
		{   // Touch impact -> move
			Touch touch = Input.GetTouch(0);

			// Horizontal movement counts only above a tenth of the screen width per frame,
			// vertical only above 1 pixel. Smaller components become 0.
			Vector2 moveVector = new Vector2(
				Mathf.Abs(touch.deltaPosition.x) > screenWidth ? touch.deltaPosition.x : 0,
				Mathf.Abs(touch.deltaPosition.y) > 1 ? touch.deltaPosition.y : 0
				);

			// Pan speed scales with the current size relative to maxZoom, so a zoomed-in view
			// moves less per pixel. Subtracting moves the camera against the finger.
			moveVector *= camSpanSpeed * mapCamera.orthographicSize / maxZoom;
			mapCameraTransform.position = mapCameraTransform.position - new Vector3(moveVector.x, 0, moveVector.y);
		}

		mapCamera.orthographicSize = Mathf.Clamp(mapCamera.orthographicSize, minZoom, maxZoom);

		var camPosNew = mapCameraTransform.position;
		// Keeps the center orthographicSize in from each edge. It runs after the size clamp, so it
		// uses the final size.
		camPosNew.x = Mathf.Clamp(camPosNew.x, clampCamLeftBottom.position.x + mapCamera.orthographicSize, clampCamRightTop.position.x - mapCamera.orthographicSize);
		camPosNew.z = Mathf.Clamp(camPosNew.z, clampCamLeftBottom.position.z + mapCamera.orthographicSize, clampCamRightTop.position.z - mapCamera.orthographicSize);
		mapCameraTransform.position = camPosNew;
	}
}
