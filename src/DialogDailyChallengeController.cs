/*
 * Runs the daily challenge calendar dialog. It builds a 42-cell month grid and marks each day
 * achieved, available or unavailable from the saved challenge records, then lets the player pick a
 * day and start that day's game. A progress bar and three chests track saved win tokens against
 * thresholds of 3, 5 and 7, and the chest states and token counts are kept in Prefs. Callers queue
 * work through SelectMostRecentDayItemOnStart or AwardOnStart, and Start runs that queue only
 * after the grid is cloned and the current month is laid out, because both actions look up day
 * cells. Destroying the dialog starts a normal game unless a daily game was launched from it.
 */
using Solitaire;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogDailyChallengeController : DialogController
{
    /// <summary>
    /// Template cell for one calendar slot; CloneGrids keeps it as slot 0 and instantiates the
    /// other 41 slots from it under the same parent.
    /// </summary>
    [SerializeField]
    private GameObject grid;
    [SerializeField]
    private GameObject monthText;
    [SerializeField]
    private Button buttonNextMonth;
    /// <summary>
    /// Its authored text is read in Awake and used as the format pattern for the total token count,
    /// so it needs a {0} placeholder for the count to appear.
    /// </summary>
    [SerializeField]
    private Text textTotalWinToken;
    [SerializeField]
    private Button buttonStart;
    /// <summary>
    /// Chest images in threshold order; chest i pairs with chestRequirements[i] and
    /// chestStateKeys[i].
    /// </summary>
    [SerializeField]
    private RawImage[] chests;
    [SerializeField]
    private Image progressBar;

    /// <summary>
    /// Month on screen. GetDayItem and the record lookups read these, so they must be set before
    /// either is used.
    /// </summary>
    private int currentYear;
    private int currentMonth;
    private string totalWinTokenPattern;
    /// <summary>
    /// Six weeks of seven slots filled by CloneGrids; each slot holds a child named DayItem.
    /// </summary>
    private GameObject[] allDays;
    /// <summary>
    /// Game object of the selected day cell, or null when none; only SelectDayItem writes this
    /// field.
    /// </summary>
    private GameObject selectedDayItem;

    /// <summary>
    /// Indexed by month minus one.
    /// </summary>
    private static readonly string[] MONTH_NAMES = new string[]
    {
        "JANUARY",
        "FEBRUARY",
        "MARCH",
        "APRIL",
        "MAY",
        "JUNE",
        "JULY",
        "AUGUST",
        "SEPTEMBER",
        "OCTOBER",
        "NOVEMBER",
        "DECEMBER"
    };

    private ActionRun animate;

    [HideInInspector]
    public Game game;
    [HideInInspector]
    public bool backToStartNewGame;
    /// <summary>
    /// Actions queued by the ...OnStart methods before Start runs; Start executes them in order and
    /// empties the queue.
    /// </summary>
    private Queue<Action> pendingStartQue = new Queue<Action>();

    /// <summary>
    /// Token thresholds for the three chests, ascending; the search in UpdateProgressBar relies on
    /// that order.
    /// </summary>
    private readonly int[] chestRequirements = new int[] { 3, 5, 7 };
    private readonly string[] chestStateKeys = new string[] { "daily_chest_3", "daily_chest_5", "daily_chest_7" };
    /// <summary>
    /// Indexed by the saved chest state: 0 closed, 1 ready to open, 2 opened.
    /// </summary>
    private readonly string[] chestStateNames = new string[] { "DailyChestClose", "DailyChestReady", "DailyChestOpen" };
    /// <summary>
    /// Compared with each chest animator's current state in OpenChest to count opened chests.
    /// </summary>
    private readonly int chestOpenStateHash = Animator.StringToHash("DailyChestOpen");

    private void Awake()
    {
        // The pattern is cached here because UpdateTotalPanel later overwrites the text with the
        // formatted count.
        totalWinTokenPattern = textTotalWinToken.text;
    }

    protected override void Start()
    {
        // The cells must exist before the calendar is laid out, because ShowMonthCalendar indexes
        // allDays.
        CloneGrids();

        DateTime today = GetToday();
        ShowMonthCalendar(today.Year, today.Month);

        UpdateTotalPanel();

        // Stores the day the dialog was last entered as year-month-day with two-digit month and
        // day, and saves Prefs only when that value changes.
        string enterDayString = Prefs.Instance.GetString("enter_daily_challenge_time_last");
        DateTime dateTime = DateTime.Now;
        var dayString = string.Format("{0}-{1:D2}-{2:D2}", dateTime.Year, dateTime.Month, dateTime.Day);
        if (enterDayString != dayString)
        {
            Prefs.Instance.SetString("enter_daily_challenge_time_last", dayString);
            Prefs.Instance.Save();
        }

        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogShown);

        // Runs here, after the grid and the current month exist, so queued selections and awards
        // find their day cells.
        while (pendingStartQue.Count > 0)
            pendingStartQue.Dequeue()();

        base.Start();
    }

    protected override void OnDestroy()
    {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogHide);
        // OnClickButtonStart clears this flag, so launching a daily game does not also start a
        // normal game here; the stat is sent only when StartNewGame returns a result.
        if (backToStartNewGame)
        {
            var retVal = game.StartNewGame();
            if (retVal != null)
                AppUtils.Upload101("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, retVal.scoringMethod, retVal.drawCount), true);
        }
        base.OnDestroy();
    }

    private DateTime GetToday()
    {
        return DateTime.Today;
    }

    /// <summary>
    /// Redraws the title, the layout and the day states in that order, because the later steps use
    /// the cells that LayoutMonthCalendar enables and numbers. In today's month the next-month
    /// button hides and today is selected. In any other month nothing is selected and SelectDayItem
    /// hides the start button.
    /// </summary>
    private void ShowMonthCalendar(int year, int month)
    {
        currentYear = year;
        currentMonth = month;
        ShowMonthTitle(month);
        LayoutMonthCalendar();
        UpdateMonthCalendar();

        DateTime today = GetToday();
        if (today.Year == currentYear && today.Month == currentMonth)
        {
            buttonNextMonth.gameObject.SetActive(false);
            SelectDayItem(GetDayItem(today.Day).gameObject);
        }
        else
        {
            buttonNextMonth.gameObject.SetActive(true);
            SelectDayItem(null);
        }
    }

    private void ShowMonthTitle(int month)
    {
        monthText.GetComponent<Text>().text = MONTH_NAMES[month - 1];
    }

    /// <summary>
    /// Places day 1 at the slot matching its weekday, using the DayOfWeek value with Sunday as 0.
    /// For a 31-day month starting on a Wednesday (3), slots 0–2 hide, slots 3–33 get days 1–31 and
    /// slots 34–41 hide. The worst case, Saturday (6) plus 31 days, still fits in 42 slots.
    /// </summary>
    private void LayoutMonthCalendar()
    {
        DateTime firstDayOfMonth = new DateTime(currentYear, currentMonth, 1);

        int index = 0;
        while (index < firstDayOfMonth.DayOfWeek.GetHashCode())
        {
            allDays[index].transform.Find("DayItem").gameObject.SetActive(false);
            ++index;
        }

        int dayOfMonth = 1;
        while (index < firstDayOfMonth.DayOfWeek.GetHashCode() + DateTime.DaysInMonth(currentYear, currentMonth))
        {
            allDays[index].transform.Find("DayItem").gameObject.SetActive(true);
            allDays[index].transform.Find("DayItem").GetComponent<DayItem>().day = dayOfMonth;
            ++index;
            ++dayOfMonth;
        }

        for (; index < allDays.Length; ++index)
        {
            allDays[index].transform.Find("DayItem").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets each day's state from where the shown month sits relative to today and from the
    /// challenge records.
    /// </summary>
    private void UpdateMonthCalendar()
    {
        DateTime today = GetToday();
        if (today.Year == currentYear && today.Month == currentMonth)
        {
            // In today's month, past days and today are achieved if recorded and playable
            // otherwise; later days are unavailable.
            for (int day = 1; day <= DateTime.DaysInMonth(currentYear, currentMonth); ++day)
            {
                DayItem dayItem = GetDayItem(day);
                if (day < today.Day)
                {
                    if (DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, day))
                    {
                        dayItem.state = DayItem.State.ACHIEVED;
                    }
                    else
                    {
                        dayItem.state = DayItem.State.AVAILABLE;
                    }
                }
                else if (day == today.Day)
                {
                    if (DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, day))
                    {
                        dayItem.state = DayItem.State.ACHIEVED;
                    }
                    else
                    {
                        dayItem.state = DayItem.State.AVAILABLE;
                    }
                }
                else
                {
                    dayItem.state = DayItem.State.UNAVAILABLE;
                }
            }
        }
        else if (today.Year < currentYear || (today.Year == currentYear && today.Month < currentMonth))
        {
            for (int day = 1; day <= DateTime.DaysInMonth(currentYear, currentMonth); ++day)
            {
                DayItem dayItem = GetDayItem(day);
                dayItem.state = DayItem.State.UNAVAILABLE;
            }
        }
        else
        {
            for (int day = 1; day <= DateTime.DaysInMonth(currentYear, currentMonth); ++day)
            {
                DayItem dayItem = GetDayItem(day);
                if (DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, day))
                {
                    dayItem.state = DayItem.State.ACHIEVED;
                }
                else
                {
                    dayItem.state = DayItem.State.UNAVAILABLE;
                }
            }
        }
    }

    /// <summary>
    /// Draws the bar without animation from valid_win_token. Each chest is put into the animator
    /// state indexed by the value stored under its key and plays from the start of that state.
    /// </summary>
    private void UpdateTotalPanel()
    {
        DateTime today = GetToday();

        int totalWinToken = Prefs.Instance.GetInt("total_win_token");
        textTotalWinToken.text = string.Format(totalWinTokenPattern, totalWinToken);

        int validToken = Prefs.Instance.GetInt("valid_win_token");
        UpdateProgressBar(validToken, chestRequirements[chestRequirements.Length - 1], false);

        for (int i = 0; i < chests.Length; ++i)
        {
            chests[i].GetComponent<Animator>().Play(chestStateNames[Prefs.Instance.GetInt(chestStateKeys[i])], 0, 0);
        }
    }

    /// <summary>
    /// Finds the first threshold above value and interpolates between the bar positions of that
    /// chest and the one before it. For value 4, pointerIndex is 1, bounds are 3 and 5, and fill
    /// lands halfway between chest 0 and chest 1. Values 0–2 run from 0 to chest 0, and values of 7
    /// or more find no threshold (-1) and fill the bar.
    /// </summary>
    private void UpdateProgressBar(int value, int maximun, bool animated, Action doneCallback = null)
    {
        int pointerIndex = Array.FindIndex(chestRequirements, obj => value < obj);
        float start = GetProgress(pointerIndex - 1);
        float end = GetProgress(pointerIndex);
        int lowerBound = pointerIndex > 0 ? chestRequirements[pointerIndex - 1] : 0;
        int upperBound = pointerIndex < 0 ? chestRequirements[chests.Length - 1] : chestRequirements[pointerIndex];
        float fill = pointerIndex == -1 ? 1 : start + (end - start) * (value - lowerBound) / (upperBound - lowerBound);
        if (animated)
            StartCoroutine(InterpolateProgress(this.progressBar, this.progressBar.fillAmount, fill, 0.5f, doneCallback));
        else
            this.progressBar.fillAmount = fill;
    }

    /// <summary>
    /// Moves the fill linearly from start to end over dt seconds, updating at the end of each
    /// frame.
    /// </summary>
    private IEnumerator InterpolateProgress(Image progressBar, float start, float end, float dt, Action doneCallback)
    {
        float startTime = Time.time;
        progressBar.fillAmount = start;
        do
        {
            yield return new WaitForEndOfFrame();
            progressBar.fillAmount = start + (end - start) * (Time.time - startTime) / dt;
        } while (Time.time - startTime < dt);
        // The last loop step can pass end by up to one frame's time, so the exact end value is set
        // before the callback runs.
        progressBar.fillAmount = end;
        if (doneCallback != null)
            doneCallback();
    }

    /// <summary>
    /// Opens the clicked chest and saves the change. If every other chest is already open, the
    /// whole cycle is reset instead.
    /// </summary>
    private void OpenChest(int index)
    {
        int openCount = 0;
        for (int i = 0; i < chests.Length; ++i)
        {
            if (chests[i].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash == chestOpenStateHash)
            {
                ++openCount;
            }
        }

        // All other chests already open means this is the last one: every chest, its saved state
        // and the valid token count return to 0, and the bar empties.
        if (openCount == chests.Length - 1)
        {
            UpdateProgressBar(0, chestRequirements[chestRequirements.Length - 1], false);
            for (int i = 0; i < chests.Length; ++i)
            {
                chests[i].GetComponent<Animator>().Play(chestStateNames[0], 0, 0);
            }
            for (int i = 0; i < chestStateKeys.Length; ++i)
            {
                Prefs.Instance.SetInt(chestStateKeys[i], 0);
            }
            Prefs.Instance.SetInt("valid_win_token", 0);
        }
        else
        {
            chests[index].GetComponent<Animator>().Play(chestStateNames[2], 0, 0);
            Prefs.Instance.SetInt(chestStateKeys[index], 2);
        }
        Prefs.Instance.Save();
    }

    /// <summary>
    /// Turns the x of the chest's parent into a fraction of the bar width, treating x as an offset
    /// from the bar's middle. With width 400 and x = -100 this returns 0.25. Negative indices
    /// return 0, the start of the bar.
    /// </summary>
    private float GetProgress(int pointerIndex)
    {
        if (pointerIndex < 0)
        {
            return 0;
        }
        var width = progressBar.rectTransform.rect.width;
        var pos = chests[pointerIndex].transform.parent.localPosition.x + 0.5f * width;
        return pos / width;
    }

    private void CloneGrids()
    {
        // 42 slots cover six rows of seven weekdays.
        allDays = new GameObject[42];
        allDays[0] = grid;
        for (int i = 1; i < allDays.Length; ++i)
        {
            GameObject gridClone = Instantiate(grid, grid.transform.parent);
            allDays[i] = gridClone;
        }
    }

    /// <summary>
    /// Uses the same weekday offset as LayoutMonthCalendar, so day 1 of a month starting on a
    /// Wednesday is slot 3.
    /// </summary>
    private DayItem GetDayItem(int dayOfMonth)
    {
        DateTime firstDayOfMonth = new DateTime(currentYear, currentMonth, 1);
        return allDays[dayOfMonth - 1 + firstDayOfMonth.DayOfWeek.GetHashCode()].transform.Find("DayItem").GetComponent<DayItem>();
    }

    /// <summary>
    /// Deferred until Start so the day cells exist when the selection runs.
    /// </summary>
    public void SelectMostRecentDayItemOnStart(int year, int month, int day)
    {
        pendingStartQue.Enqueue(() => SelectMostRecentDayItem(year, month, day));
    }

    public void AwardOnStart(int year, int month, int day, int validTokenDelta)
    {
        pendingStartQue.Enqueue(() => AwardTokenAndChest(year, month, day, validTokenDelta));
    }

    /// <summary>
    /// Animates a newly won day. The cell is shown available and selected, and after 0.5 s it plays
    /// its achieved animation. A copy of its token then flies to the bar head, and after a further
    /// 0.8 s the bar fills to the new count. Finally the nearest playable day is selected again.
    /// </summary>
    private void AwardTokenAndChest(int year, int month, int day, int validTokenDelta)
    {
        int validToken = Prefs.Instance.GetInt("valid_win_token");

        var dayItem = GetDayItem(day);
        dayItem.state = DayItem.State.AVAILABLE;
        SelectDayItem(dayItem.gameObject);

        // validToken already includes the award, so the bar first shows the old count. A stored 5
        // with delta 1 draws 4 here and later animates to 5.
        UpdateProgressBar(validToken - validTokenDelta, chestRequirements[chestRequirements.Length - 1], false);

        if (validTokenDelta != 0)
        {
            // A chest whose threshold this award reaches exactly is shown closed until the bar
            // finishes filling, then switches to ready below.
            for (int i = 0; i < chestRequirements.Length; ++i)
            {
                if (validToken == chestRequirements[i])
                {
                    chests[i].GetComponent<Animator>().Play(chestStateNames[0], 0, 0);
                }
            }
        }

        new ActionRunSequence(this, new ActionRun[] {
            new ActionRunWait(this, 0.5f),
            new ActionRunCallFunc(this, () => {
                var dayItem2 = GetDayItem(day);
                dayItem2.state = DayItem.State.ACHIEVED;
                // Runs on the last frame of the achieved animation. A visible copy of the cell's
                // token moves to the bar's head over one second with Hermite easing, then is
                // destroyed and the head highlight plays.
                dayItem2.onLastFrameOfTurnToAchievedAnim = a => {
                    var tokenClone = Instantiate(dayItem2.transform.Find("Token").gameObject, transform);
                    tokenClone.transform.position = dayItem2.transform.Find("Token").position;
                    tokenClone.GetComponent<Image>().enabled = true;
                    // Refreshes the head's position before it is read as the token's destination.
                    progressBar.transform.parent.GetComponent<ProgressBar>().ForceUpdateHeadPosition();

                    var moveTokenAction = new ActionRunMoveTo(this, tokenClone.transform, progressBar.transform.parent.Find("ProgressHead").position, 1.0f);
                    moveTokenAction.interpolator = Mathfx.Hermite;
                    var restoreProgressBarAction = new ActionRunCallFunc(this, () => {
                        Destroy(tokenClone);
                        progressBar.transform.parent.GetComponent<ProgressBar>().head.GetComponent<Animator>().Play("HighlightProgressHead", 0, 0);
                        new ActionRunSequence(this, new ActionRun[] {
                            new ActionRunWait(this, 0.8f),
                            new ActionRunCallFunc(this, () => {
                                if (validTokenDelta != 0)
                                {
                                    UpdateProgressBar(validToken, chestRequirements[chestRequirements.Length - 1], true, () => {
                                        for (int i = 0; i < chestRequirements.Length; ++i)
                                        {
                                            if (validToken == chestRequirements[i])
                                            {
                                                chests[i].GetComponent<Animator>().Play(chestStateNames[1], 0, 0);
                                            }
                                        }
                                        SelectMostRecentDayItem(year, month, day);
                                    });
                                }
                                else
                                {
                                    SelectMostRecentDayItem(year, month, day);
                                }
                            })}).Run();
                    });
                    new ActionRunSequence(this, new ActionRun[] {
                        moveTokenAction,
                        restoreProgressBarAction
                    }).Run();
                };
                dayItem2.TurnToAchieved();
            })}).Run();
    }

    /// <summary>
    /// Only acts when the given month is on screen. It selects the given day if it is playable,
    /// otherwise the nearest playable day, and falls back to the given day when none is found.
    /// </summary>
    private void SelectMostRecentDayItem(int year, int month, int day)
    {
        if (currentYear == year && currentMonth == month)
        {
            var selectedDay = new DateTime(year, month, day);
            var dayItem = GetDayItem(day);
            DayItem selectedDayItem = null;
            if (dayItem.state == DayItem.State.AVAILABLE)
            {
                SelectDayItem(dayItem.gameObject);
                selectedDayItem = dayItem;
            }
            else
            {
                bool keepSearching = true;
                var i = 1;
                // Searches outward one day at a time, earlier side first, then later. At equal
                // distance a playable later day wins because it is checked second. The loop ends
                // once both sides leave the month.
                while (keepSearching && selectedDayItem == null)
                {
                    if (day - i >= 1)
                    {
                        if (GetDayItem(day - i).state == DayItem.State.AVAILABLE)
                        {
                            selectedDay = new DateTime(year, month, day - i);
                            selectedDayItem = GetDayItem(day - i);
                        }
                        keepSearching = true;
                    }
                    else
                    {
                        keepSearching = false;
                    }
                    if (day + i <= DateTime.DaysInMonth(year, month))
                    {
                        if (GetDayItem(day + i).state == DayItem.State.AVAILABLE)
                        {
                            selectedDay = new DateTime(year, month, day + i);
                            selectedDayItem = GetDayItem(day + i);
                        }
                        keepSearching = true;
                    }
                    ++i;
                }
                if (selectedDayItem == null)
                    selectedDayItem = GetDayItem(day);
                SelectDayItem(selectedDayItem.gameObject);
            }
        }
    }

    /// <summary>
    /// Clears the old cell's selected flag before setting the new one. A null argument hides the
    /// start button.
    /// </summary>
    private void SelectDayItem(GameObject obj)
    {
        if (selectedDayItem != null)
        {
            selectedDayItem.GetComponent<DayItem>().selected = false;
        }
        if (obj != null)
        {
            DayItem dayItem = obj.GetComponent<DayItem>();
            obj.GetComponent<DayItem>().selected = true;
            buttonStart.gameObject.SetActive(true);
            // An already recorded day keeps the start button visible but disabled, and shows its
            // TextComplete label instead.
            buttonStart.interactable = !DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, dayItem.day);
            buttonStart.transform.Find("TextComplete").GetComponent<Text>().gameObject.SetActive(!buttonStart.interactable);
        }
        else
        {
            buttonStart.gameObject.SetActive(false);
        }
        selectedDayItem = obj;
    }

    public void OnClickButtonDayItem()
    {
        // The clicked cell is taken from the event system's selected object, so the cell's button
        // must sit on the same object as its DayItem.
        if (selectedDayItem == null || selectedDayItem != UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject)
        {
            SelectDayItem(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        }
    }

    public void OnClickButtonPrevMonth()
    {
        // Stepping back from January moves to December of the previous year; next month wraps the
        // same way.
        if (currentMonth == 1)
        {
            currentMonth = 12;
            --currentYear;
        }
        else
        {
            --currentMonth;
        }
        ShowMonthCalendar(currentYear, currentMonth);
    }

    public void OnClickButtonNextMonth()
    {
        if (currentMonth == 12)
        {
            currentMonth = 1;
            ++currentYear;
        }
        else
        {
            ++currentMonth;
        }
        ShowMonthCalendar(currentYear, currentMonth);
    }

    public void OnClickButtonStart()
    {
        // Cleared before dismissing so OnDestroy does not start a normal game as well.
        backToStartNewGame = false;
        game.StartDailyChallengeGame(currentYear, currentMonth, selectedDayItem.GetComponent<DayItem>().day);
        Dismiss();
        AppUtils.Upload101("solitaire_game_open", string.Empty, "1", 7, true);
    }

    public void OnClickChest()
    {
        var go = DialogManager.Instance.LoadDialog("DialogDrawReward");
        DialogManager.Instance.ShowDialog(go);
        // The clicked chest is found by matching the event system's selected object against each
        // chest; the stat tab is its 1-based index.
        int chestIndex = Array.FindIndex(chests, obj => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == obj.gameObject);
        OpenChest(chestIndex);
        AppUtils.Upload101WithTab("solitaire_daily_reward", string.Empty, chestIndex + 1);
        AppUtils.UACTrackEvent("solitaire_daily_reward");
    }

    protected override void AnimateShow()
    {
        // The target position is taken before the rect is pushed one width to the right. The move
        // back over 0.25 s makes the dialog slide in from the right.
        Vector3 pos = transform.position;
        RectTransform rectTransform = GetComponent<RectTransform>();
        float width = rectTransform.rect.width;
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x + width, rectTransform.offsetMin.y);
        rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x + width, rectTransform.offsetMax.y);
        animate = new ActionRunMoveTo(
            this,
            transform,
            pos,
            0.25f
        );
        animate.doneCallback = delegate (ActionRun a)
        {
            animate = null;
            OnDialogEventImpl(EventType.AnimateShowFinish);
        };
        animate.Run();
    }

    protected override void AnimateDismiss()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        float width = rectTransform.rect.width;
        Canvas canvas = GetComponentInParent<Canvas>();
        // Slides out to the right by the rect's width, divided by the canvas's reference pixels
        // per unit to give a world-space distance.
        Vector3 to = new Vector3(transform.position.x + width / canvas.referencePixelsPerUnit, transform.position.y, transform.position.z);
        animate = new ActionRunMoveTo(
            this,
            transform,
            to,
            0.25f
        );
        animate.doneCallback = delegate (ActionRun a)
        {
            animate = null;
            OnDialogEventImpl(EventType.AnimateDismissFinish);
        };
        // The dismiss start event fires before the move; the finish event fires from its callback.
        OnDialogEventImpl(EventType.AnimateDismissStart);
        animate.Run();
    }
}
