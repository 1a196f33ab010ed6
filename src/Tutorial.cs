/*
 * Step-through tutorial that pauses time while enabled and shows one panel at a time. OnEnable
 * saves the game state and time scale, sets timeScale to 0 and shows the first panel. After the
 * last panel, NextPanel either restores time and state and hides itself, or asks GameManager to
 * exit when opened in the Tutorial state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameCore;
using BralaRel;

public class Tutorial : MonoBehaviour {
	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	[SerializeField] private int currentPanel = 0;
	public GameObject[] panels;

	public List<string> typesWhiteList;
	GameManager.GameState stateOnEnabling;
	float timeScaleOnEnabling;

	void OnEnable () {
		stateOnEnabling = GameManager.Instance.state;
		timeScaleOnEnabling = Time.timeScale;
		Time.timeScale = 0;
		currentPanel = 0;
		UpdatePanels ();
	}

	void OnValidate() {
		if (panels.Length == 0) return;
		// Editor changes keep currentPanel in range and preview that panel.
		currentPanel = Mathf.Clamp (currentPanel, 0, panels.Length-1);
		UpdatePanels ();
	}
		
	void UpdatePanels () {
		foreach (GameObject go in  panels) {
			go.SetActive (false);	
		}
		panels[currentPanel].SetActive(true);
	}
	
	public void NextPanel() {
		currentPanel++;
		if(currentPanel >= panels.Length)
		{
			currentPanel = 0;
			if(stateOnEnabling != GameManager.GameState.Tutorial)
			{
				Time.timeScale = timeScaleOnEnabling;
				gameObject.SetActive(false);
				GameManager.Instance.SetGameState(stateOnEnabling);
			}
			else
			{
				GameManager.Instance.ExitTutorial();
			}
		}
		// Still runs after wrapping, so panel 0 is active again for the next enable.
		UpdatePanels();
	}
}
