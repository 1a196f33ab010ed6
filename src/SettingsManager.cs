/*
 * Singleton, found or created on first use, that binds the sound and music sliders to SoundManager
 * volumes and saves them in PlayerPrefs. Awake loads the saved values, 1 by default, into the
 * sliders before it adds the listeners. A change to either slider pushes both values to
 * SoundManager and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
	//making the class singleton
	private static SettingsManager instance;
	public static SettingsManager Instance
	{
		get
		{
			//creating the instance object if doesn't exist
			if(instance == null)
			{
				instance = GameObject.FindObjectOfType<SettingsManager> ();

				if(instance == null)
				{
					GameObject g = new GameObject("SettingsManager", typeof(SettingsManager));
					instance = g.GetComponent<SettingsManager> ();
				}
			}
			return instance;
		}
	}

	[Header("GUI")]
	public Slider soundSlider;
	public Slider musicSlider;
	public Text licensesText;

	void Awake()
	{
		LoadPlayerPrefs ();

		soundSlider.onValueChanged.AddListener ((float v) => {
			OnSoundValueChanged();
		});

		musicSlider.onValueChanged.AddListener ((float v) => {
			OnSoundValueChanged();
		});
	}

	void OnSoundValueChanged()
	{
		SoundManager.globalSoundsVolume = soundSlider.value;
		SoundManager.globalMusicVolume = musicSlider.value;

		PlayerPrefs.SetFloat("soundVolume", soundSlider.value);
		PlayerPrefs.SetFloat("musicVolume", musicSlider.value);
	}

	void LoadPlayerPrefs()
	{
		soundSlider.value = PlayerPrefs.GetFloat ("soundVolume", 1f);
		musicSlider.value = PlayerPrefs.GetFloat ("musicVolume", 1f);
		
		// Called here because the listeners are not attached yet when the sliders are set, so
		// SoundManager would otherwise keep its old volumes.
		OnSoundValueChanged ();
	}
} //end of class
