using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings toggles bound to Prefs keys. They only write Prefs: the game reads draw mode and
/// scoring on the next deal, sound on each play, and listens for auto hint and left hand itself.
/// </summary>
public class DialogSettingsController : DialogController
{
    [HideInInspector]
    public Game game;

    // Draw one / draw three and the three scoring methods are radio groups (ToggleGroup in the
    // prefab); only the toggle turning on writes.
    [SerializeField]
    Toggle toggleDrawOne = null;
    [SerializeField]
    Toggle toggleDrawThree = null;
    [SerializeField]
    Toggle toggleStandard = null;
    [SerializeField]
    Toggle toggleVegas = null;
    [SerializeField]
    Toggle toggleVegasCumulative = null;
    [SerializeField]
    Toggle toggleAutoHint = null;
    [SerializeField]
    Toggle toggleSoundEffect = null;
    [SerializeField]
    Toggle toggleLeftHand = null;

    /// <summary>
    /// Toggles are set from Prefs before the listeners are added, so opening writes nothing. A group
    /// may keep its only lit toggle on when it is set off; turning the right one on then clears it.
    /// </summary>
    protected override void Start()
    {
        Prefs prefs = Prefs.Instance;
        bool drawThree = prefs.GetInt(Prefs.DRAW_MODE) == 3;
        toggleDrawOne.isOn = !drawThree;
        toggleDrawThree.isOn = drawThree;

        ScoringMethod scoring = prefs.GetScoringMethod();
        toggleStandard.isOn = scoring == ScoringMethod.STANDARD;
        toggleVegas.isOn = scoring == ScoringMethod.VEGAS;
        toggleVegasCumulative.isOn = scoring == ScoringMethod.VEGAS_CUMULATIVE;

        toggleDrawOne.onValueChanged.AddListener((isOn) => { if (isOn) SetInt(Prefs.DRAW_MODE, 1); });
        toggleDrawThree.onValueChanged.AddListener((isOn) => { if (isOn) SetInt(Prefs.DRAW_MODE, 3); });
        toggleStandard.onValueChanged.AddListener((isOn) => { if (isOn) SetScoring(false, false); });
        toggleVegas.onValueChanged.AddListener((isOn) => { if (isOn) SetScoring(true, false); });
        toggleVegasCumulative.onValueChanged.AddListener((isOn) => { if (isOn) SetScoring(true, true); });

        BindBool(toggleAutoHint, Prefs.AUTO_HINT);
        BindBool(toggleSoundEffect, Prefs.SOUND_EFFECT);
        BindBool(toggleLeftHand, Prefs.LEFT_HAND_MODE);

        base.Start();
    }

    void BindBool(Toggle toggle, string key)
    {
        toggle.isOn = Prefs.Instance.GetBool(key);
        toggle.onValueChanged.AddListener((isOn) =>
        {
            Prefs.Instance.SetBool(key, isOn);
            Prefs.Instance.Save();
        });
    }

    void SetInt(string key, int value)
    {
        Prefs.Instance.SetInt(key, value);
        Prefs.Instance.Save();
    }

    /// <summary>
    /// Prefs.GetScoringMethod reads the pair: vegas off is standard, vegas with cumulative is
    /// Vegas cumulative.
    /// </summary>
    void SetScoring(bool vegas, bool cumulative)
    {
        Prefs.Instance.SetBool(Prefs.VEGAS, vegas);
        Prefs.Instance.SetBool(Prefs.VEGAS_CUMULATIVE, cumulative);
        Prefs.Instance.Save();
    }
}
