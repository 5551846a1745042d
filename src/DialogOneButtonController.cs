using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with one button; the prefab wires the button straight to Dismiss.
/// </summary>
public class DialogOneButtonController : DialogController
{
    [SerializeField]
    Text _textContent = null;

    public string content;

    /// <summary>
    /// content is set after ShowDialog returns, so it is read here, a frame later.
    /// </summary>
    protected override void Start()
    {
        _textContent.text = content;
        base.Start();
    }
}
