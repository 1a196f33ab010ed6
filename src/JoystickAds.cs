/*
 * When an ad is shown or ends, releases every on-screen control button, sets both joystick axes to
 * zero and clears the player's fly direction, so no input stays held across the ad. Start
 * subscribes one handler to five ad events, and OnDestroy removes the same five.
 */
using AdvertisingPack;
using UnityEngine;

using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.Events;
using UnityEngine.UI;


public class JoystickAds : MonoBehaviour
{
	FlyAbility flyAbility;

	public ControlsButton[] buttons;
	private Button[] buttonsObject;

	Vector3 vecZero = new Vector3(0, 0, 0);

	UnityEngine.EventSystems.PointerEventData eventData;

    void Start()
	{
		// A single pointer event object, created here and reused for every synthetic release.
		eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);

		// Runs parallel to buttons. A slot stays null when that control has no Button component.
		buttonsObject = new Button[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttonsObject[i] = buttons[i].GetComponent<Button>();
		}

		Advertising.Interstitial.OnImpression += SetAxisToZero;
		Advertising.RewardedVideo.OnImpression += SetAxisToZero;

		// The handler may run more than once for one ad, for example on impression and again on
		// finish. Each call leaves the same zeroed state.
		Advertising.Interstitial.OnFinished += SetAxisToZero;
		Advertising.RewardedVideo.OnClosed += SetAxisToZero;
		Advertising.RewardedVideo.OnSuccess += SetAxisToZero;

	}

	void OnDestroy()
	{
		Advertising.Interstitial.OnImpression -= SetAxisToZero;
		Advertising.RewardedVideo.OnImpression -= SetAxisToZero;

		Advertising.Interstitial.OnFinished -= SetAxisToZero;
		Advertising.RewardedVideo.OnClosed -= SetAxisToZero;
		Advertising.RewardedVideo.OnSuccess -= SetAxisToZero;
	}

	//Обнуление оси по рекламе независимо
	private void SetAxisToZero()
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttonsObject[i])
			{
				buttonsObject[i].OnPointerUp(eventData);
				buttonsObject[i].OnPointerExit(eventData);
			}
			// Cleared even for controls without a Button component.
			buttons[i].active = false;
		}

		CrossPlatformInputManager.SetAxis("Horizontal", 0);
		CrossPlatformInputManager.SetAxis("Vertical", 0);

		// FlyAbility is looked up on first use and then kept.
		if (!flyAbility && Player.Instance)
		{
			flyAbility = Player.Instance.GetAbility<FlyAbility> ();
		}

		if (flyAbility)
		{
			flyAbility.moveDirection = vecZero;
		}
	}
}
