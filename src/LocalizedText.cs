using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    /// <summary> Ключ текста для многоязычности </summary>
    [SerializeField]
    private string textKey;

    /// <summary> our text what we need to translate </summary>
    private Text text;

    /// <summary> Ключ текста для многоязычности </summary>
    public string TextKey
    {
        get
        {
            return textKey;
        }
        // Storing a new key runs Refresh at once. The serialized field lets the key also be set in
        // the inspector.
        set
        {
            textKey = value;
            Refresh();
        }
    }

    private void Refresh()
    {
    }
}
