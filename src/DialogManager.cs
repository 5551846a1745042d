using UnityEngine;

/// <summary>
/// Sits on the scene's dialog canvas. Dialog prefabs are loaded by name from
/// Resources/Prefabs/Dialogs and shown as children of the canvas, the newest on top.
/// </summary>
public class DialogManager : MonoBehaviour
{
    private const string DIALOG_PREFAB_PATH = "Prefabs/Dialogs/";

    public static DialogManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public GameObject LoadDialog(string name)
    {
        return Resources.Load<GameObject>(DIALOG_PREFAB_PATH + name);
    }

    /// <summary>
    /// The instance keeps the prefab's name, so the host can send messages to it by name. Its
    /// Start runs on the next frame, so callers can still set its fields.
    /// </summary>
    public DialogController ShowDialog(GameObject prefab)
    {
        GameObject dialog = Instantiate(prefab, transform);
        dialog.name = prefab.name;
        dialog.transform.SetAsLastSibling();
        return dialog.GetComponent<DialogController>();
    }
}
