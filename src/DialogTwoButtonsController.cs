/*
 * A two-button confirmation dialog whose message, button labels and callbacks are filled in by
 * Show right after the prefab is shown. Start runs afterwards and applies those values, so they
 * must be set before the first frame. Awake records the message's starting height. Start then lets
 * the text size itself to its content, and Update grows the surrounding frame by whatever height
 * the text gains.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Assertions;

public class DialogTwoButtonsController : DialogController 
{
    public string message;
    public string strLeftButton;
    public string strRightButton;

    public Action<DialogController> onButtonLeftClick { get; set; }
    public Action<DialogController> onButtonRightClick { get; set; }

    [SerializeField]
    Text _textMessage = null;

    /// <summary>
    /// Message height last matched by the frame. It starts as the prefab layout height and only
    /// ever increases.
    /// </summary>
    float oldHeight;

    [SerializeField]
	Image _frame = null;

    [SerializeField]
	Button _buttonLeft = null;

	[SerializeField]
	Button _buttonRight = null;

    void Awake ()
    {
        // Captured before Start adds the ContentSizeFitter, so this is the unfitted height that
        // later growth is measured against.
        oldHeight = _textMessage.rectTransform.rect.size.y;
    }

    protected override void Start()
    {
        _textMessage.text = message;
        // The fitter resizes the text to its preferred height during layout, and Update picks up
        // that change a frame later.
        _textMessage.gameObject.AddComponent<ContentSizeFitter>();
        _textMessage.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        
        _buttonLeft.GetComponent<Image>().sprite = GetSprite(strLeftButton);
        _buttonRight.GetComponent<Image>().sprite = GetSprite(strRightButton);

        base.Start();
    }

    void Update()
    {
        float height = _textMessage.rectTransform.rect.size.y;
        if (oldHeight < height)
        {
            // Splits the growth evenly between top and bottom so the frame stays centred. For
            // example, a text growing from 100 to 140 moves the top edge up by 20 and the bottom
            // edge down by 20.
            _frame.rectTransform.offsetMax = new Vector2(_frame.rectTransform.offsetMax.x, _frame.rectTransform.offsetMax.y + (height - oldHeight) * 0.5f);
            _frame.rectTransform.offsetMin = new Vector2(_frame.rectTransform.offsetMin.x, _frame.rectTransform.offsetMin.y - (height - oldHeight) * 0.5f);
            // A shrinking text never passes the check above, so the frame is enlarged but never
            // reduced.
            oldHeight = height;
        }
    }

    /// <summary>
    /// Maps a fixed set of English labels to button sprites under Resources. Any other label leaves
    /// the bare folder path, so no matching sprite is loaded for it.
    /// </summary>
    Sprite GetSprite(string str)
    {
        string resPath = "Sprites/Buttons/";

        switch (str)
        {
            case "New Game":
                resPath += "btn_new_game_2_buttons";
                break;
            case "Resume":
                resPath += "btn_resume_2_buttons";
                break;
            case "Play More":
                resPath += "btn_play_more_2_buttons";
                break;
            case "Quit":
                resPath += "btn_quit_2_buttons";
                break;
            case "Replay":
                resPath += "btn_replay_2_buttons";
                break;
            case "Cancel":
                resPath += "btn_cancel_2_buttons";
                break;
            case "Keep":
                resPath += "btn_keep_playing_2_buttons";
                break;
            case "Leave":
                resPath += "btn_leave_2_buttons";
                break;
        }
        return Resources.Load<Sprite>(resPath);
    }

    public void OnClickButtonLeft() 
    {
        if (onButtonLeftClick != null)
        {
            // The callback runs before Dismiss, so it sees the dialog still open. The dialog is
            // dismissed even when no callback is set.
            onButtonLeftClick(this);
        }
        Dismiss();
    }

    public void OnClickButtonRight() 
    {
        if (onButtonRightClick != null)
        {
            onButtonRightClick(this);
        }
        Dismiss();
    }

    public static void Show(string msg, 
        string strLeft, string strRight, 
        Action<DialogController> callbackLeft, Action<DialogController> callbackRight)
    {
        var prefab = DialogManager.Instance.LoadDialog("DialogTwoButtons");
        var dlg = DialogManager.Instance.ShowDialog(prefab) as DialogTwoButtonsController;

        // Assigned after ShowDialog has returned; Start reads these fields, so they must be in
        // place before it runs.
        dlg.message = msg;
        dlg.strLeftButton = strLeft;
        dlg.strRightButton = strRight;
        dlg.onButtonLeftClick = callbackLeft;
        dlg.onButtonRightClick = callbackRight;
    }
}
