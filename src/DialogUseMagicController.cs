/*
 * A dialog that offers a Magic Stick, either used directly or earned by watching a rewarded video,
 * with text and button art chosen by type. While it is open the game's auto hint is cancelled, and
 * OnDestroy restarts the countdown and removes the video listener. For video types, OK registers a
 * callback and plays the video. A finished video grants a stick and then either keeps it, for the
 * wing box type, or uses it at once, before dismissing. The game field must be set before Start
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Assertions;

public class DialogUseMagicController : DialogController 
{
    public enum Type
    {
        HintWatchVideoAndUseMagicStick = 0,
        HintUseMagicStick = 1,
        UserClickUsable = 2,
        UserClickVideoUsable = 3,
        WingBoxWatchVideoAndGetMagicStick = 4,
    };
    public Type type;

    public int stickCount;

    public Action onVideoFinished { get; set; }

    [SerializeField]
    Text _textCount = null;

    [SerializeField]
    Text _textMessage = null;

    [SerializeField]
    Button btnPlayRewardVideo = null;

    public Game game;

    protected override void Start()
    {
        _textCount.text = stickCount.ToString();

        var text = _textMessage;

        switch(type) 
        {
            case Type.HintWatchVideoAndUseMagicStick:
            text.text = "No useful move detected. Watch a short video to get a free Magic Stick.";
            // Only the video-based types swap the button sprite; the other types keep the prefab's
            // default button.
            btnPlayRewardVideo.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Buttons/btn_play_reward_video");
            break;
            case Type.HintUseMagicStick:
            text.text = "No useful move detected. Do you want to use the Magic Stick?";
            break;
            case Type.UserClickUsable:
            text.text = "Use Magic Stick to disclose a potential solution. Use it now?";
            break;
            case Type.UserClickVideoUsable:
            // Both types show the same text and button; they differ only in the video placement
            // and in what happens after the video.
            case Type.WingBoxWatchVideoAndGetMagicStick:
            text.text = "Watch a short video to get a free Magic Stick.";
            btnPlayRewardVideo.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/Buttons/btn_play_reward_video");
            break;
        }

        game.gameView.CancelAutoHint();

        base.Start();
    }

    protected override void OnDestroy()
    {
        game.gameView.CountDownAutoHint();

        // Removing the listener here also covers a video that never finishes, since OK registered
        // it without removing it.
        AdManager.GetInstance().RemoveRewardedVideoListener();

        base.OnDestroy();
    }

    public void OnClickButtonOK() 
    {
        if (type == Type.UserClickVideoUsable  || type == Type.HintWatchVideoAndUseMagicStick || type == Type.WingBoxWatchVideoAndGetMagicStick)
        {
            AdManager.GetInstance().AddRewardedVideoListener(OnRewardedVideoCallback);
            // The wing box type passes 3 and the other video types pass 1; the same values appear
            // as the tab in the upload calls below.
            AdManager.GetInstance().ShowRewardedVideo(type == Type.WingBoxWatchVideoAndGetMagicStick ? 3 : 1);
        }
        else 
        {
            game.UseMagicStick();
            Dismiss();
        }
    }

    private void OnRewardedVideoCallback(AdManager.RewardedVideoState state, int arg1, int arg2, string extra)
    {
        // States other than Finished are ignored, and the dialog stays open.
        if (state != AdManager.RewardedVideoState.Finished)
        {
            return;
        }
        if (type == Type.WingBoxWatchVideoAndGetMagicStick)
        {
            AppUtils.Upload103("solitaire_video_start", extra, "3", arg1);
            if (onVideoFinished != null)
            {
                onVideoFinished();
            }

            // The wing box reward is only granted, not used. The other video types grant a stick
            // and immediately spend it, in the branch below.
            game.GainMagicStick(true);
        }
        else
        {
            AppUtils.Upload103("solitaire_video_start", extra, "1", arg1);

            game.GainMagicStick(false);
            game.UseMagicStick();
        }
        Dismiss();
    }

    public void OnClickButtonCancel() 
    {
        // Restarts the hint countdown before Dismiss; OnDestroy restarts it again as the dialog is
        // destroyed.
        game.gameView.CountDownAutoHint();
        Dismiss();
    }
}
