/*
 * Singleton that is found or created on demand, measures the frame rate and raises a saved
 * performance grade when it is low. Start loads the grade from PlayerPrefs and applies it, then
 * runs a coroutine that counts frames every ten seconds. A window with fewer than 290 frames
 * raises the grade by one, saves it and applies it again.
 */
using UnityEngine;
using System.Collections;

public class PerfomanceChecker : MonoBehaviour {
	static PerfomanceChecker instance;
	public static PerfomanceChecker Instance {
		get{
			if (instance == null) {
				instance = FindObjectOfType<PerfomanceChecker>();
				if (instance == null) {
					GameObject inst = new GameObject ();
					inst.name = "PerfomanceChecker";
					instance = inst.AddComponent<PerfomanceChecker> ();
				}
			}
			return instance;
		}
	}

	public static int PerfomanceGrade{
		get{
			return Instance.perfomanceGrade;
		}
	}

	public bool isLowFps, isVeryLowFps;
	[SerializeField]
	int perfomanceGrade;

	void Start () {
		transform.parent = null;
		Application.targetFrameRate = 200;
		perfomanceGrade = PlayerPrefs.GetInt ("PerfomanceGrade", 0);
		UpdatePerfomanceGrade ();
		StartCoroutine (CheckPerfomanceGrade ());
	}

	IEnumerator CheckPerfomanceGrade () {
		yield return new WaitForSeconds (3);
		float windowEnd = Time.frameCount;
		// Setting the start 10000 frames back makes the first window at least 10000 frames long,
		// so the first check never raises the grade.
		float windowStart = Time.frameCount - 10000;
		while (true) {
			windowEnd = Time.frameCount;
			// 290 frames in 10 s is 29 fps. For example, a window of 250 frames logs a message,
			// raises the grade and waits an extra 3 s before the next window starts.
			if (windowEnd - windowStart < 290) {
				Debug.Log ((windowEnd - windowStart) + " frames per 10 seconds");
				perfomanceGrade++;
				PlayerPrefs.SetInt ("PerfomanceGrade", perfomanceGrade);
				UpdatePerfomanceGrade ();
				yield return new WaitForSeconds (3);
			}
			windowStart = Time.frameCount;
			yield return new WaitForSeconds (10);
		}
	}

	void UpdatePerfomanceGrade () {
		// Steps run in order up to the grade, capped at three, so the last matching case wins.
		// Grade 0 gives fixedDeltaTime 0.02, grade 1 or higher gives 0.03, and i = 2 has no case.
		for (int i = 0; i <= perfomanceGrade && i < 3; i++) {
			switch (i) {
			case 0:
				{
					Time.fixedDeltaTime = 0.02f;	
					break;
				}
			case 1:
				{
					Time.fixedDeltaTime = 0.03f;
					break;
				}
			}
		}
	}
}
