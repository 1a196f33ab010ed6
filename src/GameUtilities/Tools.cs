/*
 * Sends a named message with one argument to every root GameObject and all of its children.
 */
using UnityEngine;
namespace GameUtilities
{
	public class Tools
	{
		public static void BroadcastAll (string fun, System.Object msg)
		{
			GameObject[] pAll = (GameObject[])GameObject.FindObjectsOfType (typeof(GameObject));
			foreach (GameObject pObj in pAll) {
				// Only roots are messaged because BroadcastMessage already reaches each
				// descendant.
				if (pObj && pObj.transform.parent == null) {
					pObj.gameObject.BroadcastMessage (fun, msg, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

}
