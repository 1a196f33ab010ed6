/*
 * Waits for the ad loader's callback, then writes the cloud sheets to file and loads the scene at
 * build index 1. The listener is removed when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
	private void Awake()
	{
		AdsLoader.AddOnLoadListener(OnAdsLoaded);
	}

	void OnAdsLoaded(bool check)
	{
		CloudSheets.WriteAllToFile();
		SceneManager.LoadScene(1);
	}

	private void OnDestroy()
	{
		AdsLoader.RemoveOnLoadListener(OnAdsLoaded);
	}
}
