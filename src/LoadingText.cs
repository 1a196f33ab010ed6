/*
 * Animates a UI Text by adding one dot every pauseTime seconds to its original text, up to three,
 * then resetting. Awake records the starting text, OnEnable restarts the coroutine and OnDisable
 * stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Текст загрузки "Загрузка..." с анимацией
/// </summary>
public class LoadingText : MonoBehaviour {
	[Range(0.1F, 5)]
	public float pauseTime = 1.0F;
	private Text loadingText;
	private string startText = string.Empty, loadText = string.Empty;
	private CustomYieldInstruction yiRealtime;
	private YieldInstruction yi;
	private bool isLoading = false;
	private Coroutine loadCoroutine;

	private void Awake()
	{
		loadingText = GetComponent<Text>();
		if (loadingText)
		{
			startText = loadingText.text;
		}
	}

	private void OnEnable()
	{
		if (loadingText)
		{
			// The waits are rebuilt on each enable, so a changed pauseTime applies, and the same
			// instances serve every tick.
			yiRealtime = new WaitForSecondsRealtime(pauseTime);
			yi = new WaitForSeconds(pauseTime);
			isLoading = true;
			if (loadCoroutine != null) { StopCoroutine(loadCoroutine); }
			loadCoroutine = StartCoroutine(LoadText());
		}
	}

	private void OnDisable()
	{
		if (isLoading)
		{
			StopCoroutine(loadCoroutine);
			loadCoroutine = null;
			isLoading = false;
		}
	}

	IEnumerator LoadText()
	{
		int dotsCount = 0;
		loadText = startText;
		loadingText.text = loadText;
		// Time is checked once, when the coroutine starts. If timeScale is 0, realtime waits are
		// used for the whole run, since scaled waits would not finish while paused.
		bool isPaused = Time.timeScale == 0f;
		while (isLoading)
		{
			if (isPaused)
			{
				yield return yiRealtime;
			}
			else
			{
				yield return yi;
			}

			// Starting from "Loading", the ticks show "Loading.", "Loading..", "Loading...", and
			// the fourth tick resets to "Loading".
			dotsCount++;
			if (dotsCount <= 3)
			{
				loadText += ".";
			}
			else
			{
				loadText = startText;
				dotsCount = 0; 
			}
			loadingText.text = loadText;
		}
	}
}
