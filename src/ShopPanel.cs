/*
 * Base shop panel with empty virtual hooks and an initialized flag for subclasses.
 */
using UnityEngine;

public class ShopPanel : MonoBehaviour {
    protected bool initialized;
    public virtual void Initialize() { }
    public virtual void OnOpen() { }
    public virtual void OnClose() { }
    public virtual void Select(int index) { }
}
