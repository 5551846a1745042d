using System;
using UnityEngine;
using UnityEngine.UI;

namespace Solitaire
{
    /// <summary>
    /// One day cell of the daily challenge calendar: its number, a token once the day is won, a
    /// selection mark, and a button that only an available day can be picked with.
    /// </summary>
    public class DayItem : MonoBehaviour
    {
        public enum State
        {
            ACHIEVED,
            AVAILABLE,
            UNAVAILABLE,
        }

        [SerializeField]
        Text textDay = null;

        /// <summary>
        /// The child "Token"; the dialog clones it to fly to the progress bar.
        /// </summary>
        [SerializeField]
        Image token = null;

        [SerializeField]
        GameObject selectedMark = null;

        State mState;
        int mDay;
        bool mSelected;

        /// <summary>
        /// Runs once the turn-to-achieved animation has reached its last frame.
        /// </summary>
        public Action<DayItem> onLastFrameOfTurnToAchievedAnim { get; set; }

        public State state
        {
            get { return mState; }
            set
            {
                mState = value;
                token.enabled = mState == State.ACHIEVED;
                GetComponent<Button>().interactable = mState == State.AVAILABLE;
            }
        }

        public int day
        {
            get { return mDay; }
            set
            {
                mDay = value;
                textDay.text = mDay.ToString();
            }
        }

        public bool selected
        {
            get { return mSelected; }
            set
            {
                mSelected = value;
                selectedMark.SetActive(mSelected);
            }
        }

        /// <summary>
        /// Plays the Animator state "TurnToAchieved"; its end event calls OnTurnToAchievedAnimEnd.
        /// </summary>
        public void TurnToAchieved()
        {
            GetComponent<Animator>().Play("TurnToAchieved", 0, 0);
        }

        /// <summary>
        /// Called by the animation event on the last frame of "TurnToAchieved".
        /// </summary>
        public void OnTurnToAchievedAnimEnd()
        {
            state = State.ACHIEVED;
            if (onLastFrameOfTurnToAchievedAnim != null)
            {
                onLastFrameOfTurnToAchievedAnim(this);
            }
        }
    }
}
