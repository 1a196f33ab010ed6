/*
 * Each frame, writes one counter value into the Text on the same object. The value comes from the
 * scene's GameManager if one was found at Start; otherwise it comes from MenuManager or, for the
 * score, from PlayerPrefs.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace BralaRel
{
	public class CounterUpdater : MonoBehaviour
	{
		public CounterType counterType;
		MenuManager mm;
		GameManager gm;
		private bool isGame;

		Text text;

		// Use this for initialization
		void Start ()
		{
			mm = GameObject.FindObjectOfType<MenuManager>();
			gm = GameObject.FindObjectOfType<GameManager>();

			// Checked only once, so a GameManager that appears after Start is never used.
			if (gm != null)
			{
				isGame = true;
			}

			text = this.GetComponent<Text>();
		}

		void Update ()
		{
			if (counterType == CounterType.Score)
			{
				// Without a GameManager the saved score is shown.
				text.text = !isGame ? PlayerPrefs.GetInt("scores").ToString() : gm.scores.ToString();
			}
			else if (counterType == CounterType.Crystals)
			{
				// Outside a game scene, the Crystals and Xp counters need a MenuManager in the
				// scene.
				text.text = !isGame ? mm.crystals.ToString() : gm.crystals.ToString();
			}
			else if (counterType == CounterType.Xp)
			{
				text.text = !isGame ? mm.xp.ToString() : gm.xp.ToString();
			}
		}
	}
}
