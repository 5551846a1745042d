using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player how many coins were just gained; the prefab wires its button to Dismiss.
/// </summary>
public class DialogGotCoinsController : DialogController
{
    [SerializeField]
    Text _textCoins = null;

    public int coinsCount;

    protected override void Start()
    {
        _textCoins.text = coinsCount.ToString();
        base.Start();
    }
}
