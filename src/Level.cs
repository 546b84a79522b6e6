/*
 * Runs a Gomoku game drawn as coloured characters on the CMDLevel text grid. Awake loads coins,
 * unlock flags and settings, Start sizes the grid and launches MainLoop, and MainLoop routes to
 * one screen coroutine at a time according to gameMode. Each screen (menu, settings, skin shop,
 * challenge list, game) repaints only when a flag is set, reads touches once per frame, clears
 * them, and sets gameMode before it returns. The board lives in stageNotes with an undo stack of
 * placed notes; GomokuAI chooses moves and judges wins, and CheckChallengeGoals scores challenge
 * conditions as moves are made. Coins and unlocks go to ObscuredPrefs the moment they change,
 * while volume, gamble, difficulty and skin go to PlayerPrefs through SaveData when a settings or
 * skin screen closes or the app quits.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using RenriRen.CMDFramework;

/// <summary>
/// Drives the whole game as one coroutine state machine: MainLoop picks a screen from gameMode, and
/// each screen sets gameMode before it returns.
/// </summary>
public class Level : CMDLevel
{
    /// <summary>
    /// Screen selector read by MainLoop; None is the field's default value, so the first pass of
    /// the loop shows the menu, and Single and Double both run Game directly while Challenge first
    /// passes through ChallengeSelection.
    /// </summary>
    private enum GameMode
    {
        None,
        Single,
        Double,
        Challenge,
        Setting,
        Shop,
    }

    /// <summary>
    /// Outcome of the current game; None means the game is still running or was abandoned, and Game
    /// leaves its loop as soon as the value is anything else.
    /// </summary>
    private enum GameResult
    {
        None,
        BlackWin,
        WhiteWin,
        Tie,
    }

    /// <summary>
    /// Skin table indexed by skinIndex; every Skin* colour and note-glyph property reads from the
    /// selected entry, and LoadData sizes skinUnlocked from its length.
    /// </summary>
    [Header("Level")]
    [SerializeField]
    private SkinData[] m_Skins;
    /// <summary>
    /// Challenge table; its array position is the challenge ID used in preference keys, in
    /// challengeUnlocked and in challengeConditionDone.
    /// </summary>
    [SerializeField]
    private ChallengeData[] m_ChallengeData;

    /// <summary>
    /// Backing cache for the ADManager property; stays null until that property is first read.
    /// </summary>
    private AD adManager;

    #region STATIC STRINGS
    /// <summary>
    /// Appended after the game name on the title screen drawn by GomokuTitle.
    /// </summary>
    [SerializeField]
    private string m_VersionCode = string.Empty;

    /// <summary>
    /// Reward multipliers indexed by (int)aiDifficulty in GetReward, so the array needs one entry
    /// for each of the three values that Setting cycles through.
    /// </summary>
    private readonly float[] GAMBLE_REWARD_SCALE = new float[] { 1.1f, 1.3f, 2f };
    /// <summary>
    /// Box-drawing pieces indexed [row, column], where index 0 is the first edge, 1 the interior
    /// and 2 the last edge; GetChessboardChar picks the piece for a cell from its position.
    /// </summary>
    private readonly string[,] CHESSBOARD_CHAR = new string[3, 3] { { "┌", "┬", "┐" }, { "├", "┼", "┤" }, { "└", "┴", "┘" } };
    /// <summary>
    /// Sequence that PaintWinNotes plays one entry per 0.1 s, passing each value as the first
    /// argument of Beep; zero entries are silent rests, and the final entry is held longer.
    /// </summary>
    private readonly int[] WIN_MUSIC = new int[] { 0, 0, 0, 0, 6, 0, 6, 0, 6, 0, 7, 0, 0, 0, 7, 0, 1 };
    #endregion

    #region PROPERTY
    /// <summary>
    /// Every skin property below reads through this getter, so changing skinIndex restyles whatever
    /// is drawn next; skinIndex must stay within m_Skins, which LoadData enforces by clamping.
    /// </summary>
    private SkinData CurrentSkin
    {
        get { return m_Skins[skinIndex]; }
    }

    /// <summary>
    /// Valid only after ChallengeSelection has set challengeIndex to a real ID; Game and
    /// CheckChallengeGoals read it only in challenge mode.
    /// </summary>
    private ChallengeData CurrentChallenge
    {
        get { return m_ChallengeData[challengeIndex]; }
    }

    /// <summary>
    /// Fetches the AD component on this GameObject on first use and caches it; InitAD in Awake is
    /// the first caller.
    /// </summary>
    private AD ADManager
    {
        get { return adManager ?? (adManager = GetComponent<AD>()); }
    }

    /// <summary>
    /// Drives the page count and per-page window count in ChallengeSelection.
    /// </summary>
    private int ChallengeCount
    {
        get { return m_ChallengeData.Length; }
    }


    /// <summary>
    /// Note glyphs are drawn at x*2+1 on the board, so each is expected to fill a two-column cell;
    /// HighLightLastNote and the cursor paint two-column backgrounds to match.
    /// </summary>
    private string BlackNoteString
    {
        get { return CurrentSkin.BlackNote; }
    }

    private string WhiteNoteString
    {
        get { return CurrentSkin.WhiteNote; }
    }

    private string BlackStarNoteString
    {
        get { return CurrentSkin.StarBlackNote; }
    }

    private string WhiteStarNoteString
    {
        get { return CurrentSkin.StarWhiteNote; }
    }

    /// <summary>
    /// Used both for the camera background and to erase highlights back to plain board colour.
    /// </summary>
    private Color SkinBG
    {
        get { return CurrentSkin.BG; }
    }

    private Color SkinBGAlt
    {
        get { return CurrentSkin.BGAlt; }
    }

    private Color SkinChessBoard
    {
        get { return CurrentSkin.ChessBoard; }
    }

    private Color SkinBlackNote
    {
        get { return CurrentSkin.BlackNoteColor; }
    }

    private Color SkinWhiteNote
    {
        get { return CurrentSkin.WhiteNoteColor; }
    }

    private Color SkinHighlightNote
    {
        get { return CurrentSkin.HighlightNote; }
    }

    private Color SkinCursor
    {
        get { return CurrentSkin.Cursor; }
    }

    private Color SkinUIBG
    {
        get { return CurrentSkin.UIBG; }
    }

    private Color SkinUIBGAlt
    {
        get { return CurrentSkin.UIBGAlt; }
    }

    private Color SkinUIFont
    {
        get { return CurrentSkin.UIFont; }
    }

    private Color SkinUIFontAlt
    {
        get { return CurrentSkin.UIFontAlt; }
    }

    private Color SkinUIButtonFont
    {
        get { return CurrentSkin.UIButtonFont; }
    }

    private Color SkinUIButtonFontAlt
    {
        get { return CurrentSkin.UIButtonFontAlt; }
    }

    private Color SkinUIHighlight
    {
        get { return CurrentSkin.UIHighlight; }
    }

    private Color SkinUIHighlightAlt
    {
        get { return CurrentSkin.UIHighlightAlt; }
    }

    private Color SkinUIBar
    {
        get { return CurrentSkin.UIBar; }
    }

    private Color SkinUIWindow
    {
        get { return CurrentSkin.UIWindow; }
    }

    private Color SkinUITitle
    {
        get { return CurrentSkin.UITitle; }
    }

    /// <summary>
    /// The setter clamps to the board width, so D-pad presses at an edge leave the cursor on the
    /// last cell; with a 19-cell board, setting 19 stores 18 and setting -1 stores 0. stageNotes
    /// must be allocated before any assignment.
    /// </summary>
    private int StageCursorX
    {
        get { return stageCursorX; }
        set { stageCursorX = Mathf.Clamp(value, 0, stageNotes.GetLength(0) - 1); }
    }

    /// <summary>
    /// Same clamping as StageCursorX, using the board's second dimension.
    /// </summary>
    private int StageCursorY
    {
        get { return stageCursorY; }
        set { stageCursorY = Mathf.Clamp(value, 0, stageNotes.GetLength(1) - 1); }
    }

    /// <summary>
    /// Each board cell is two characters wide and the board starts at column 1, so the cell count
    /// is half the width minus one; with Width 40 this is 19 cells spanning columns 1 to 38.
    /// </summary>
    private int StageSize
    {
        get { return Width / 2 - 1; }
    }
    #endregion

    #region GLOBAL VARIABLE
    /// <summary>
    /// True only until the first Menu has drawn the title; GomokuTitle adds its timed pauses and
    /// beeps only while this is set.
    /// </summary>
    private bool firstOpen = true;

    #region DEFAULT DATA
    /// <summary>
    /// Shared routing state: each screen coroutine writes the next mode here and MainLoop reads it
    /// on its next pass.
    /// </summary>
    private GameMode gameMode;
    private GameResult gameResult;

    /// <summary>
    /// Set by the menu's Black/White choice or by the chosen challenge; decides which colour the AI
    /// plays in Game and whose notes goal analysis counts.
    /// </summary>
    private bool playerIsBlack = true;

    /// <summary>
    /// Board indexed [x, y]; null until the first Game, then replaced with a fresh array at the
    /// start of every game.
    /// </summary>
    private GomokuNote[,] stageNotes;

    /// <summary>
    /// One entry per placed note as (x, y, colour) with z 0 for black and 1 for white; the top is
    /// always the latest note, which undo and HighLightLastNote read.
    /// </summary>
    private Stack<Vector3Int> undoStack = new Stack<Vector3Int>();

    /// <summary>
    /// Set to -1 while the challenge list is open and to the chosen ID when Start is pressed;
    /// ChallengeSelection uses -1 as the not-yet-chosen sentinel.
    /// </summary>
    private int challengeIndex;
    /// <summary>
    /// Not reset between visits, so the challenge list reopens on the page last viewed.
    /// </summary>
    private int currentChallengePage;

    /// <summary>
    /// Backing fields for the clamped cursor properties; undo and OK-button code read these fields
    /// directly.
    /// </summary>
    private int stageCursorX;
    private int stageCursorY;

    /// <summary>
    /// Tri-state result of the last ad request: null while waiting, then true or false from the
    /// handlers registered in InitAD.
    /// </summary>
    private bool? lastAdSucceeded;

    //ATTENTION!
    //DATA LOAD FROM PREF!
    //DEFAULT VALUE IS FOR FIRST GAME!
    private ObscuredInt coin = 50;

    /// <summary>
    /// Kept between 0 and 10 by the Setting screen and passed to SetBeepVolume.
    /// </summary>
    private int volume = 7;

    /// <summary>
    /// One flag per entry of m_ChallengeData, built by LoadData; challenges with no unlock price
    /// are always true.
    /// </summary>
    private ObscuredBool[] challengeUnlocked;
    /// <summary>
    /// One flag per entry of m_Skins, built by LoadData the same way as challengeUnlocked.
    /// </summary>
    private ObscuredBool[] skinUnlocked;
    /// <summary>
    /// Jagged array with one row per challenge and one flag per condition; flags only ever change
    /// from false to true, and each change is saved at once.
    /// </summary>
    private ObscuredBool[][] challengeConditionDone;

    /// <summary>
    /// Index into m_Skins of the skin in use; loaded from and saved to PlayerPrefs.
    /// </summary>
    private int skinIndex = 0;
    /// <summary>
    /// Coins staked per single-player game; Setting keeps it between 0 and 30 in steps of 5.
    /// </summary>
    private int gamble = 0;
    /// <summary>
    /// Difficulty used for single-player games and for the reward scale; challenges use their own
    /// difficulty for play.
    /// </summary>
    private AIDifficulty aiDifficulty = AIDifficulty.Hard;
    #endregion
    #endregion

    #region UNITY_FUNCTION
    /// <summary>
    /// LoadData has to run before any screen, because it builds the unlock and condition arrays
    /// those screens index.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Restores coins, unlock state and settings, and applies the saved volume.
        LoadData();
        // Registers the success and failure handlers that WatchingAD waits on.
        InitAD();
    }

    /// <summary>
    /// Sizes the text grid, prepares the AI for the board size and starts the single screen loop.
    /// </summary>
    private void Start()
    {
        // Must come before GomokuAI.Init, because StageSize is derived from Width.
        Init(40, 31);
        GomokuAI.Init(StageSize);

        // Stops any running coroutines so only one MainLoop drives the screens.
        this.StopAllCoroutines();
        this.StartCoroutine(MainLoop());
    }

    /// <summary>
    /// Persists the PlayerPrefs settings; coins and unlocks have already been written as they
    /// changed.
    /// </summary>
    private void OnApplicationQuit()
    {
        SaveData();
    }
    #endregion

    #region COROUTINES

    /// <summary>
    /// 主循环
    /// </summary>
    /// <returns></returns>
    private IEnumerator MainLoop()
    {
        // Each screen coroutine returns after setting gameMode, so the loop falls through to the
        // next screen. None means the menu.
        while (true)
        {
            // Each case waits for its screen to finish; since every screen sets gameMode before
            // returning, the next pass picks the following screen.
            switch (gameMode)
            {
                case GameMode.None:
                    yield return Menu();
                    break;
                case GameMode.Single:
                case GameMode.Double:
                    yield return Game();
                    break;
                case GameMode.Challenge:
                    yield return ChallengeSelection();
                    break;
                case GameMode.Setting:
                    yield return Setting();
                    break;
                case GameMode.Shop:
                    yield return Skinning();
                    break;
            }
        }
    }

    /// <summary>
    /// 主菜单
    /// </summary>
    /// <returns></returns>
    private IEnumerator Menu()
    {
        // Clears the whole grid and any touch left over from the previous screen before drawing
        // the title.
        Clear();
        ClearTouch();
        // The title pauses only on the very first menu, after which firstOpen is cleared so later
        // menus draw the title at once.
        yield return GomokuTitle();
        firstOpen = false;

        ClearTouch();

        // Buttons are 13 columns wide and centred; with Width 40 this gives (40 - 13) / 2 = 13, so
        // buttons span columns 13 to 25 on rows buttonY, +2, +4 and +6.
        int fontX = (Width - 13) / 2;
        int buttonX = (Width - 13) / 2;
        int buttonY = Height - 14;

        // The panel is redrawn only when something changed, not every frame.
        bool repaintFlag = true;

        // Bounds of the bottom 18 rows cleared on each repaint; the title drawn above them stays
        // untouched.
        int u = Height - 18;
        int d = Height;
        int l = 0;
        int r = Width - 1;

        // The first tap on the 1-player button splits it into Black and White halves; the second
        // tap picks a side and starts the game.
        bool choosingBlackWhite = false;

        // Marks that this frame's touch hit a button, so the outside-touch check further down does
        // not cancel the choice that same touch just opened.
        bool touchInButton = false;

        WaitForEndOfFrame toNextFrame = new WaitForEndOfFrame();

        while (true)
        {
            //检查按钮
            if (!choosingBlackWhite)
            {
                // Tapping the full 13-column 1-player bar opens the side choice and forces a
                // repaint.
                if (CheckTouch(buttonX, buttonX + 13 - 1, buttonY, buttonY))
                {
                    choosingBlackWhite = true;

                    touchInButton = true;
                    Beep(5, 0.5f);
                    repaintFlag = true;
                }
            }
            else
            {
                // Black half covers columns buttonX-1 to buttonX+5 and White half covers buttonX+7
                // to buttonX+13, leaving one gap column between them; either tap ends the loop
                // with Single selected.
                if (CheckTouch(buttonX - 1, buttonX + 7 - 1 - 1, buttonY, buttonY))
                {
                    playerIsBlack = true;

                    touchInButton = true;
                    gameMode = GameMode.Single;
                    break;
                }
                else if (CheckTouch(buttonX + 7, buttonX + 13, buttonY, buttonY))
                {
                    playerIsBlack = false;

                    touchInButton = true;
                    gameMode = GameMode.Single;
                    break;
                }
            }

            // The remaining buttons are checked whether or not the side choice is open, so any of
            // them leaves the menu directly.
            if (CheckTouch(buttonX, buttonX + 13 - 1, buttonY + 2, buttonY + 2))
            {
                gameMode = GameMode.Double;

                touchInButton = true;
                break;
            }

            if (CheckTouch(buttonX, buttonX + 13 - 1, buttonY + 4, buttonY + 4))
            {
                gameMode = GameMode.Challenge;

                touchInButton = true;
                break;
            }

            // Option and Skin share the bottom row: the left 8 columns go to settings and the
            // right 8 to the skin shop.
            if (CheckTouch(buttonX - 2, buttonX - 1 + 6, buttonY + 6, buttonY + 6))
            {
                gameMode = GameMode.Setting;

                touchInButton = true;
                break;
            }

            if (CheckTouch(buttonX + 6 + 1, buttonX + 13 + 1, buttonY + 6, buttonY + 6))
            {
                gameMode = GameMode.Shop;
                touchInButton = true;
                break;
            }
            //                                      防误触
            if (CheckTouch(1, 8, Height - 2, Height - 2) && ADManager.IsReady)
            {
                // Reached only when the ad component reports ready, so the bottom-left area does
                // nothing otherwise; after the blink it runs WatchingAD in bottom-panel mode for
                // 20 coins, then repaints because that screen cleared the panel.
                Beep(5, 0.5f);
                SetPushDirection(' ');
                yield return LogBGBlink(1, Height - 2, 8, 8, SkinUIBG, SkinUIHighlight, 0.4f, 4);

                yield return WatchingAD(false, 20);

                repaintFlag = true;
            }

            //检查清理出按钮外的点击、按键
            if (((Touched && !touchInButton) || EscDown) && choosingBlackWhite)
            {
                // A touch outside every button, or Esc, closes the side choice and restores the
                // single 1-player bar.
                Beep(1, 0.5f);
                choosingBlackWhite = false;
                repaintFlag = true;
            }

            //绘制
            if (repaintFlag)
            {
                // Clears only the menu panel, leaving the title above intact.
                Clear(l, r, u, d);
                SetCursorColor(SkinUIButtonFont);

                Log(fontX, buttonY, IsChinese ? " 单 人 游 戏 " : "  1 Player  ");
                Log(fontX, buttonY + 2, IsChinese ? " 双 人 游 戏 " : "  2 Players ");
                Log(fontX, buttonY + 4, IsChinese ? " 挑 战 模 式 " : "  Challenge  ");
                Log(fontX - 2, buttonY + 6, IsChinese ? " 设  置   皮  肤" : " Option    Skin");

                LogBG(buttonX, buttonY, SkinUIBG, 13);
                LogBG(buttonX, buttonY + 2, SkinUIBG, 13);
                LogBG(buttonX, buttonY + 4, SkinUIBG, 13);
                LogBG(buttonX - 2, buttonY + 6, SkinUIBG, 8);

                LogBG(' ', 1);
                LogBG(SkinUIBG, 8);

                //广告按钮
                if (ADManager.IsReady)
                {
                    // The +20 coin button is drawn only while an ad is ready, matching the touch
                    // check above.
                    SetCursorColor(SkinUIButtonFont);
                    Log(1, Height - 2, IsChinese ? " 币 +20" : "Coin +20");
                    LogBG(1, Height - 2, SkinUIBGAlt, 8);
                }


                // While choosing, the 1-player bar is repainted as two 7-column halves so the hit
                // areas checked above are visible.
                if (choosingBlackWhite)
                {
                    SetCursorColor(SkinUIButtonFont);

                    Log(fontX, buttonY, IsChinese ? "执 黑   执 白" : "Black   White");
                    LogBG(buttonX - 1, buttonY, SkinUIBG, 7);
                    LogBG(' ', 1);
                    LogBG(SkinUIBG, 7);
                }
                else
                {
                    SetCursor(buttonX - 1, buttonY);
                    LogBG(' ', 1);
                    LogBG(SkinUIBG, 13);
                    LogBG(' ', 1);
                }

                // Coins are shown at the bottom of the panel.
                PaintCoin();

                repaintFlag = false;
            }

            // Touch state is reset at the end of every frame so each touch is handled once.
            touchInButton = false;
            ClearTouch();
            yield return toNextFrame;
        }

        // Reached only through one of the breaks above, each of which has set gameMode.
        Beep(5, 0.5f);

        // Computes the rectangle of the button that was pressed so it can blink; the defaults fit
        // the full-width 2-player and Challenge bars.
        int x = buttonX;
        int y = buttonY;
        int w = 13;

        switch (gameMode)
        {
            case GameMode.Single:
                // The Single blink covers just the chosen Black or White half.
                x = playerIsBlack ? buttonX - 1 : buttonX + 6 + 1;
                y = buttonY;
                w = 7;
                break;
            case GameMode.Double:
                y = buttonY + 2;
                break;
            case GameMode.Challenge:
                y = buttonY + 4;
                break;
            case GameMode.Setting:
                x = buttonX - 2;
                y = buttonY + 6;
                w = 8;
                break;
            case GameMode.Shop:
                x = buttonX + 6 + 1;
                y = buttonY + 6;
                w = 8;
                break;
        }

        // Blinks the chosen button, then returns so MainLoop can route to the mode just selected.
        yield return LogBGBlink(x, y, w, w, SkinUIHighlight, SkinUIBG, 0.4f, 4);
    }

    /// <summary>
    /// 挑战选择
    /// </summary>
    /// <returns></returns>
    private IEnumerator ChallengeSelection()
    {
        // Panel bounds for the bottom 18 rows, as in the menu.
        int u = Height - 18;
        int d = Height;
        int l = 0;
        int r = Width - 1;
        // Four challenges fit on a page; for example, 10 challenges give ceil(10 / 4) = 3 pages.
        int pageCount = Mathf.CeilToInt(ChallengeCount / 4f);

        bool repaintFlag = true;
        WaitForEndOfFrame toNextFrame = new WaitForEndOfFrame();

        ClearTouch();
        // Sentinel: stays -1 until a Start button is pressed, and the check after the window loop
        // relies on it.
        challengeIndex = -1;

        while (true)
        {
            //上一页
            if (CheckTouch(l, l + 2, u + 10, u + 4))
            {
                // The left arrow strip (three columns, rows u+4 to u+10) animates only when there
                // is an earlier page, but the clamp below keeps the page in range either way.
                if (currentChallengePage > 0)
                {
                    Beep(5, 0.5f);
                    SetPushDirection('d');
                    LogBG(l, u + 4, SkinUIHighlight, 7);
                    LogBG(l + 1, u + 4, SkinUIHighlight, 7);
                    LogBG(l + 2, u + 4, SkinUIHighlight, 7);
                    yield return new WaitForSeconds(0.14f);
                }
                // Clamping makes taps on a missing arrow harmless: page 0 stays at 0.
                currentChallengePage = Mathf.Clamp(currentChallengePage - 1, 0, pageCount - 1);
                repaintFlag = true;
            }

            //下一页
            if (CheckTouch(r - 2, r, u + 10, u + 4))
            {
                // Mirror of the left arrow for the right-hand strip and the next page.
                if (currentChallengePage < pageCount - 1)
                {
                    Beep(5, 0.5f);
                    SetPushDirection('d');
                    LogBG(r - 2, u + 4, SkinUIHighlight, 7);
                    LogBG(r - 1, u + 4, SkinUIHighlight, 7);
                    LogBG(r, u + 4, SkinUIHighlight, 7);
                    yield return new WaitForSeconds(0.14f);
                }
                currentChallengePage = Mathf.Clamp(currentChallengePage + 1, 0, pageCount - 1);
                repaintFlag = true;
            }

            //检查返回按键
            if (CheckBackButton())
            {
                // Back or Esc returns to the menu; gameMode None also makes the Game call at the
                // end of this method skip.
                gameMode = GameMode.None;
                Beep(1, 0.5f);
                yield return BlinkBackButton();
                break;
            }

            // Shows at most four windows and stops at the last challenge; for example, with 10
            // challenges page index 2 shows 10 - 8 = 2 windows.
            for (int i = 0; i < 4 && i < ChallengeCount - currentChallengePage * 4; i++)
            {
                // Each window takes three rows plus a one-row gap, so window i starts four rows
                // below window i-1.
                int windowU = u + i * 4;
                int windowR = r - 4;
                // Global challenge ID used for data, unlock flags and condition flags.
                int chID = currentChallengePage * 4 + i;

                //目标按钮
                if (CheckTouch(windowR - 15, windowR - 9, windowU + 1, windowU + 1))
                {
                    // The Goals button opens the goal list with menu set to true, so no board
                    // progress is analysed; the panel is then cleared and repainted.
                    Beep(5, 0.5f);
                    yield return LogBGBlink(windowR - 15, windowU + 1, 7, 7, SkinUIBGAlt, SkinUIHighlight, 0.4f, 4);
                    Clear(l, r, u, d);
                    yield return ShowingGoals(u, d - 1, chID, true);
                    ClearTouch();
                    Clear(l, r, u, d);
                    repaintFlag = true;
                    Beep(1, 0.5f);
                }

                //开始/解锁按钮
                if (CheckTouch(windowR - 7, windowR - 1, windowU + 1, windowU + 1))
                {
                    // Start when the challenge is unlocked, otherwise an unlock purchase.
                    Beep(5, 0.5f);
                    if (challengeUnlocked[chID])
                    {
                        // Records the chosen challenge and leaves the window loop; the check after
                        // the loop then leaves the screen loop.
                        challengeIndex = chID;
                        yield return LogBGBlink(windowR - 7, windowU + 1, 7, 7, SkinUIBGAlt, SkinUIHighlightAlt, 0.4f, 4);
                        break;
                    }

                    // Unlock path: builds the confirmation message from the price and the current
                    // coin count.
                    int price = m_ChallengeData[chID].UnlockPrice;
                    bool afford = coin >= price;
                    string name = IsChinese ? m_ChallengeData[chID].NameChinese : m_ChallengeData[chID].Name;
                    string text = string.Empty;

                    if (afford)
                    {
                        // Price uses the "00" format, so 5 is shown as 05; English text drops the
                        // plural for a price of 1.
                        text = IsChinese ? "使用" + price.ToString("00") + "金币解锁 " + name + "?" : "Use " + price.ToString("00") + (price > 1 ? " coins" : " coin") + " unlock " + name + "?";
                    }
                    else
                    {
                        text = IsChinese ? "金币不足!" : "Not enough coin!";
                    }

                    Clear(l, r, u, d);
                    PaintCoin();

                    // When the player can afford it, the window shows Cancel (left, action, beep
                    // only) and Unlock (right, actionAlt); otherwise it shows a single OK button
                    // whose action only beeps.
                    yield return ConfirmWindow(afford, text, afford ? IsChinese ? " 取 消 " : " Cancal " : IsChinese ? " 确 认 " : " O K ", IsChinese ? " 解 锁 " : " Unlock ", IsChinese ? 2 : 0, IsChinese ? 2 : 0, () =>
                    {
                        Beep(1, 0.5f);
                    },
                    () =>
                    {
                        // TryBuy checks the balance again and deducts; the unlock flag is then
                        // written to ObscuredPrefs immediately, so it persists without SaveData.
                        if (TryBuy(price))
                        {
                            challengeUnlocked[chID] = true;
                            ObscuredPrefs.SetBool("Level.challengeUnlocked." + chID, true);
                            ObscuredPrefs.Save();
                            Beep(7, 0.5f);
                        }
                        else
                        {
                            Beep(1, 0.5f);
                        }
                    });

                    // The confirm window drew over the panel, so a repaint is needed in every
                    // outcome.
                    repaintFlag = true;
                }
            }

            // A Start press set challengeIndex, and breaking here leaves the selection loop with
            // gameMode still Challenge.
            if (challengeIndex >= 0)
            {
                break;
            }

            //绘制
            if (repaintFlag)
            {
                Clear(l, r, u, d);
                SetCursorColor(SkinUIButtonFont);
                SetPushDirection('d');

                // An arrow strip is drawn only when there is a page in that direction, matching
                // the animation conditions above.
                if (currentChallengePage != 0)
                {
                    LogBG(l, u + 4, SkinUIBG, 7);
                    LogBG(l + 1, u + 4, SkinUIBG, 7);
                    LogBG(l + 2, u + 4, SkinUIBG, 7);
                    Log(l + 1, u + 7, "<");
                }

                if (currentChallengePage < pageCount - 1)
                {
                    LogBG(r - 2, u + 4, SkinUIBG, 7);
                    LogBG(r - 1, u + 4, SkinUIBG, 7);
                    LogBG(r, u + 4, SkinUIBG, 7);
                    Log(r - 1, u + 7, ">");
                }

                SetPushDirection(' ');
                SetCursorColor(SkinUIFont);
                // Page indicator such as "01 / 03" centred on the bottom row.
                Log(Width / 2 - 4, Height - 2, (currentChallengePage + 1).ToString("00") + " / " + pageCount.ToString("00"));

                PaintBackButton();
                PaintCoin();

                for (int i = 0; i < 4 && i < ChallengeCount - currentChallengePage * 4; i++)
                {
                    int windowU = u + i * 4;
                    int windowL = l + 4;
                    int windowR = r - 4;
                    int chID = currentChallengePage * 4 + i;

                    SetPushDirection(' ');
                    // Each window is a three-row bar spanning Width - 8 columns from column 4.
                    LogBG(windowL, windowU, SkinUIBar, Width - 8);
                    LogBG(windowL, windowU + 1, SkinUIBar, Width - 8);
                    LogBG(windowL, windowU + 2, SkinUIBar, Width - 8);

                    //编号
                    SetCursorColor(SkinUIFontAlt);
                    // Shows the ID counting from 1.
                    Log(windowL + 1, windowU + 1, (chID + 1).ToString("00"));

                    //名称
                    string name = IsChinese ? m_ChallengeData[chID].NameChinese : m_ChallengeData[chID].Name;
                    // Long names are cut to maxLength - 3 characters plus "...", so the text is at
                    // most maxLength long; a 25-character English name becomes 16 characters plus
                    // "...", 19 in all. The Chinese limit is lower.
                    int maxLength = IsChinese ? 11 : 19;
                    if (name.Length > maxLength)
                    {
                        name = name.Substring(0, maxLength - 3) + "...";
                    }
                    SetCursorColor(SkinUIFont);
                    Log(windowL + 4, windowU + 1, name);

                    //星星
                    SetCursorColor(SkinUIFontAlt);
                    ChallengeData data = m_ChallengeData[chID];
                    // One star per condition, filled when that condition's done flag is set.
                    for (int j = 0; j < data.ChallengeConditionDatas.Length; j++)
                    {
                        Log(windowL + 4 + j * 2, windowU + 2, challengeConditionDone[chID][j] ? "★" : "☆");
                    }

                    //目标按钮
                    SetCursorColor(SkinUIFont);
                    Log(windowR - 15, windowU + 1, IsChinese ? " 目 标 " : " Goals");
                    LogBG(windowR - 15, windowU + 1, SkinUIBGAlt, 7);

                    //开始/解锁按钮
                    if (challengeUnlocked[chID])
                    {
                        // Unlocked challenges show a Start button on the highlight background.
                        SetCursorColor(SkinUIButtonFont);
                        Log(windowR - 7, windowU + 1, IsChinese ? " 开 始 " : " Start ");
                        LogBG(windowR - 7, windowU + 1, SkinUIHighlightAlt, 7);
                    }
                    else
                    {
                        // Locked challenges show the unlock label and, in the row below, the price
                        // in coins.
                        int price = m_ChallengeData[chID].UnlockPrice;
                        Log(windowR - 7, windowU + 1, IsChinese ? " 解 锁 " : " Unlck");
                        SetCursorColor(SkinUIFontAlt);
                        Log(windowR - 7, windowU + 2, (IsChinese ? " 币 " : "Coin ") + price.ToString("00"));
                        LogBG(windowR - 7, windowU + 1, SkinUIBGAlt, 7);
                    }
                }

                // Cleared so the panel is not redrawn until something changes.
                repaintFlag = false;
            }

            ClearTouch();
            yield return toNextFrame;
        }

        // gameMode is still Challenge here. Game resets it to None when it ends.
        if (gameMode != GameMode.None)
        {
            yield return Game();
        }
    }


    /// <summary>
    /// 各项设置
    /// </summary>
    /// <returns></returns>
    private IEnumerator Setting()
    {
        // Rows used: volume at buttonY, gamble at +2, reward preview at +4 and difficulty at +6;
        // minus buttons cover columns buttonX+8 to +10 and plus buttons cover buttonX+15 to +17.
        int u = Height - 18;
        int d = Height;
        int l = 0;
        int r = Width - 1;
        int buttonX = l + 10;
        int buttonY = u + 3;

        bool needPaintFlag = true;

        Clear(l, r, u, d);
        ClearTouch();
        while (true)
        {
            // Volume minus: steps down by 1, never below 0, applies the new volume at once, and
            // flashes the button for 0.12 s before the repaint.
            if (CheckTouch(buttonX + 8, buttonX + 10, buttonY, buttonY))
            {
                volume = Mathf.Clamp(volume - 1, 0, 10);
                SetBeepVolume(volume);
                Beep(1, 0.5f);
                needPaintFlag = true;

                LogBG(buttonX + 8, buttonY, SkinUIHighlight, 3);
                yield return new WaitForSeconds(0.12f);
            }

            // Volume plus: steps up by 1, never above 10.
            if (CheckTouch(buttonX + 15, buttonX + 17, buttonY, buttonY))
            {
                volume = Mathf.Clamp(volume + 1, 0, 10);
                SetBeepVolume(volume);
                Beep(5, 0.5f);
                needPaintFlag = true;

                LogBG(buttonX + 15, buttonY, SkinUIHighlight, 3);
                yield return new WaitForSeconds(0.12f);
            }

            if (CheckTouch(buttonX + 8, buttonX + 10, buttonY + 2, buttonY + 2))
            {
                // Gamble moves in steps of 5 between 0 and 30; pressing plus at 30 leaves it at
                // 30.
                gamble = Mathf.Clamp(gamble - 5, 0, 30);
                SetBeepVolume(volume);
                Beep(1, 0.5f);
                needPaintFlag = true;

                LogBG(buttonX + 8, buttonY + 2, SkinUIHighlight, 3);
                yield return new WaitForSeconds(0.12f);
            }

            if (CheckTouch(buttonX + 15, buttonX + 17, buttonY + 2, buttonY + 2))
            {
                gamble = Mathf.Clamp(gamble + 5, 0, 30);
                SetBeepVolume(volume);
                Beep(5, 0.5f);
                needPaintFlag = true;

                LogBG(buttonX + 15, buttonY + 2, SkinUIHighlight, 3);
                yield return new WaitForSeconds(0.12f);
            }


            if (CheckTouch(buttonX + 8, buttonX + 17, buttonY + 6, buttonY + 6))
            {
                // Cycles the difficulty value 0, 1, 2, 0; the beep pitch rises with the new value.
                aiDifficulty = (AIDifficulty)(((int)aiDifficulty + 1) % 3);
                Beep((int)aiDifficulty + 3, 0.5f);
                needPaintFlag = true;

                LogBG(buttonX + 8, buttonY + 6, SkinUIHighlight, 10);
                yield return new WaitForSeconds(0.12f);
            }

            //返回按钮
            if (CheckBackButton())
            {
                // Back or Esc ends the loop; the settings are saved after it.
                gameMode = GameMode.None;
                Beep(1, 0.5f);
                yield return BlinkBackButton();
                break;
            }

            if (needPaintFlag)
            {
                Clear(l, r, u, d);
                SetPushDirection(' ');
                SetCursorColor(SkinUIFont);

                Log(buttonX, buttonY, IsChinese ? "音  量:" : "Volume:");
                Log(buttonX + 12, buttonY, volume.ToString("00"));
                SetCursorColor(SkinUIButtonFont);
                LogBG(buttonX + 8, buttonY, SkinUIBG, 3);
                LogBG(buttonX + 15, buttonY, SkinUIBG, 3);
                Log(buttonX + 9, buttonY, "-");
                Log(buttonX + 16, buttonY, "+");

                SetCursorColor(SkinUIFont);
                Log(buttonX, buttonY + 2, IsChinese ? "赌  注:" : "Gamble:");
                Log(buttonX + 12, buttonY + 2, gamble.ToString("00"));
                SetCursorColor(SkinUIButtonFont);
                LogBG(buttonX + 8, buttonY + 2, SkinUIBG, 3);
                LogBG(buttonX + 15, buttonY + 2, SkinUIBG, 3);
                Log(buttonX + 9, buttonY + 2, "-");
                Log(buttonX + 16, buttonY + 2, "+");

                SetCursorColor(SkinUIFont);
                Log(buttonX, buttonY + 4, IsChinese ? "奖  励:" : "Reward:");
                SetCursorColor(SkinUIFontAlt);
                // Uses the same GetReward formula as Game, so the preview matches the payout when
                // the player can cover the stake.
                Log(buttonX + 12, buttonY + 4, GetReward(gamble).ToString("00"));

                // Fallback text, shown if the stored difficulty is none of the three values.
                string diffStr = "  ----  ";
                switch (aiDifficulty)
                {
                    case AIDifficulty.Easy:
                        diffStr = IsChinese ? " 简  单" : "  Easy";
                        break;
                    case AIDifficulty.Normal:
                        diffStr = IsChinese ? " 中  等" : " Normal";
                        break;
                    case AIDifficulty.Hard:
                        diffStr = IsChinese ? " 困  难" : "  Hard";
                        break;
                }
                SetCursorColor(SkinUIFont);
                Log(buttonX, buttonY + 6, IsChinese ? "难  度:" : "Diffic:");
                SetCursorColor(SkinUIButtonFont);
                Log(buttonX + 9, buttonY + 6, diffStr);
                LogBG(buttonX + 8, buttonY + 6, SkinUIBG, 10);

                SetCursorColor(SkinUIFontAlt);
                Log(8, buttonY + 9, IsChinese ? "本游戏由星河独立开发" : "Developed by Aster#(星河)");
                Log(8, buttonY + 10, IsChinese ? "邮箱 aster#@mail.example" : "Email aster#@mail.example");
                Log(8, buttonY + 11, IsChinese ? "QQ 10000000" : "Twitter #@aster_dev");

                // Back button is redrawn at the bottom after the panel was cleared.
                PaintBackButton();
                needPaintFlag = false;
            }

            ClearTouch();
            yield return new WaitForEndOfFrame();
        }
        // Persists volume, gamble and difficulty along with the other PlayerPrefs settings.
        ClearTouch();
        SaveData();
    }

    /// <summary>
    /// 换装
    /// </summary>
    /// <returns></returns>
    private IEnumerator Skinning()
    {
        // Panel bounds; d is one row higher than in the other screens, and the preview board below
        // is placed relative to it.
        int u = Height - 18;
        int d = Height - 1;
        int l = 0;
        int r = Width - 1;
        int buttonWidth = 9;

        // Skins are laid out in two columns: entries below halfSkinCount on the left at column 1,
        // the rest on the right at column 20.
        int halfSkinCount = m_Skins.Length / 2;

        bool needPaintFlag = true;
        WaitForEndOfFrame toNextFrame = new WaitForEndOfFrame();


        Clear(l, r, u, d);
        ClearTouch();

        while (true)
        {
            //检查返回按键
            if (CheckBackButton())
            {
                gameMode = GameMode.None;
                Beep(1, 0.5f);
                yield return BlinkBackButton();
                break;
            }

            for (int i = 0; i < m_Skins.Length; i++)
            {
                // The skin in use shows a label instead of a button, so it is skipped for touch
                // checks.
                if (i != skinIndex)
                {
                    // Row within a column is u + 3 + (i % halfSkinCount) * 2; for example, with 6
                    // skins, skin 4 goes in the right column at row u + 5.
                    int buttonX = i < halfSkinCount ? l + 1 : l + 20;
                    int buttonY = u + (i % halfSkinCount) * 2 + 3;

                    // The Apply or price button is buttonWidth (9) columns wide, starting 8
                    // columns after the skin name.
                    if (CheckTouch(buttonX + 8, buttonX + 7 + buttonWidth, buttonY, buttonY))
                    {
                        if (skinUnlocked[i])
                        {
                            Beep(5, 0.5f);
                            // Switching skinIndex restyles everything drawn from now on; the
                            // camera background is set separately from the character cells, so it
                            // is updated here as well.
                            skinIndex = i;
                            needPaintFlag = true;

                            SetCameraBGColor(SkinBG);
                        }
                        else
                        {
                            // Locked skin: flashes the button, pauses for 0.25 s, then offers the
                            // purchase in the same way as the challenge unlock.
                            Beep(5, 0.5f);
                            LogBG(buttonX + 8, buttonY, SkinUIHighlight, buttonWidth);
                            yield return new WaitForSeconds(0.25f);

                            int price = m_Skins[i].UnlockPrice;
                            bool afford = coin >= price;
                            string name = IsChinese ? m_Skins[i].NameChinese : m_Skins[i].Name;
                            string text = string.Empty;

                            if (afford)
                            {
                                text = IsChinese ? "使用" + price.ToString("00") + "金币解锁 " + name + "?" : "Use " + price.ToString("00") + (price > 1 ? " coins" : " coin") + " unlock " + name + "?";
                            }
                            else
                            {
                                text = IsChinese ? "金币不足!" : "Not enough coin!";
                            }

                            Clear(l, r, u, d);
                            PaintCoin();

                            yield return ConfirmWindow(afford, text, afford ? IsChinese ? " 取 消 " : " Cancal " : IsChinese ? " 确 认 " : " O K ", IsChinese ? " 解 锁 " : " Unlock ", IsChinese ? 2 : 0, IsChinese ? 2 : 0, () =>
                            {
                                Beep(1, 0.5f);
                            },
                            () =>
                            {
                                // The lambda runs while this loop iteration is suspended inside
                                // ConfirmWindow, so i still holds this skin's index when the
                                // unlock is recorded.
                                if (TryBuy(price))
                                {
                                    skinUnlocked[i] = true;
                                    // The unlock is written immediately under a key built from the
                                    // skin's array position.
                                    ObscuredPrefs.SetBool("Level.skinUnlocked." + i, true);
                                    ObscuredPrefs.Save();
                                    Beep(7, 0.5f);
                                }
                                else
                                {
                                    Beep(1, 0.5f);
                                }
                            });

                            needPaintFlag = true;
                        }

                    }
                }
            }

            //点击整个窗口
            if (CheckTouch(0, Width, Height, Height - 10))
            {
                // A touch anywhere in the lower rows forces a repaint, which also re-rolls the
                // random preview board.
                ClearTouch();
                Beep(6, 0.5f);
                needPaintFlag = true;
            }

            if (needPaintFlag)
            {
                // The title is redrawn as well because its colours come from the current skin.
                Clear(l, r, u, d);
                yield return GomokuTitle();
                PaintCoin();
                PaintBackButton();

                for (int i = 0; i < m_Skins.Length; i++)
                {
                    int buttonX = i < halfSkinCount ? l + 1 : l + 20;
                    int buttonY = u + (i % halfSkinCount) * 2 + 3;

                    SetCursorColor(SkinUIFont);
                    Log(buttonX, buttonY, IsChinese ? m_Skins[i].NameChinese.PadLeft(6 - m_Skins[i].NameChinese.Length, ' ') : m_Skins[i].Name.PadLeft(6, ' '));
                    // Unlocked skins show either the in-use label or an Apply button; locked ones
                    // show their price.
                    if (skinUnlocked[i])
                    {
                        if (i == skinIndex)
                        {
                            SetCursorColor(SkinUIFontAlt);
                            Log(buttonX + 8, buttonY, IsChinese ? "#(使用中)" : "  Using");
                        }
                        else
                        {
                            SetCursorColor(SkinUIButtonFont);
                            Log(buttonX + 8, buttonY, IsChinese ? "  使 用  " : "  Apply  ");
                            LogBG(buttonX + 8, buttonY, SkinUIBG, buttonWidth);
                        }
                    }
                    else
                    {
                        string priceStr = m_Skins[i].UnlockPrice.ToString("00");
                        SetCursorColor(SkinUIButtonFont);
                        Log(buttonX + 8, buttonY, (IsChinese ? " 币 " : " coin ") + priceStr);
                        LogBG(buttonX + 8, buttonY, SkinUIBG, buttonWidth);
                    }
                }

                // Draws a small sample board six characters wide: a top edge row, four interior
                // rows and a bottom edge row, with interior pieces repeated four times.
                SetCursorColor(SkinChessBoard);
                Log(14, d - 8, CHESSBOARD_CHAR[0, 0] + new string(CHESSBOARD_CHAR[0, 1][0], 4) + CHESSBOARD_CHAR[0, 2]);
                Log(14, d - 7, CHESSBOARD_CHAR[1, 0] + new string(CHESSBOARD_CHAR[1, 1][0], 4) + CHESSBOARD_CHAR[1, 2]);
                Log(14, d - 6, CHESSBOARD_CHAR[1, 0] + new string(CHESSBOARD_CHAR[1, 1][0], 4) + CHESSBOARD_CHAR[1, 2]);
                Log(14, d - 5, CHESSBOARD_CHAR[1, 0] + new string(CHESSBOARD_CHAR[1, 1][0], 4) + CHESSBOARD_CHAR[1, 2]);
                Log(14, d - 4, CHESSBOARD_CHAR[1, 0] + new string(CHESSBOARD_CHAR[1, 1][0], 4) + CHESSBOARD_CHAR[1, 2]);
                Log(14, d - 3, CHESSBOARD_CHAR[2, 0] + new string(CHESSBOARD_CHAR[2, 1][0], 4) + CHESSBOARD_CHAR[2, 2]);

                // Scatters 12 sample notes in alternating colours; the last two use the star
                // glyphs, and the first note gets the highlight background. Positions may repeat,
                // in which case later notes overwrite earlier ones.
                for (int i = 0; i < 12; i++)
                {
                    // Random.Range with float bounds includes the maximum, so 11.999 keeps the
                    // truncated value between 8 and 11; doubling gives even columns 16 to 22
                    // inside the sample board, with rows d-7 to d-4.
                    int x = (int)UnityEngine.Random.Range(8, 11.999f) * 2;
                    int y = (int)UnityEngine.Random.Range(d - 7, d - 4 + 0.999f);
                    SetCursorColor(i % 2 == 0 ? SkinBlackNote : SkinWhiteNote);
                    Log(x, y, i < 10 ? (i % 2 == 0 ? BlackNoteString : WhiteNoteString) : (i % 2 == 0 ? BlackStarNoteString : WhiteStarNoteString));
                    if (i == 0)
                    {
                        LogBG(x, y, SkinHighlightNote, 2);
                    }
                }

                // Paints one sample cursor on a random edge cell, either on the top or bottom edge
                // row or on the left or right edge column.
                if (UnityEngine.Random.value < 0.5f)
                {
                    LogBG((int)UnityEngine.Random.Range(8, 11.999f) * 2, UnityEngine.Random.value < 0.5f ? d - 8 : d - 3, SkinCursor, 2);
                }
                else
                {
                    LogBG(UnityEngine.Random.value < 0.5f ? 14 : 24, (int)UnityEngine.Random.Range(d - 7, d - 4 + 0.999f), SkinCursor, 2);
                }

                //按钮
                SetCursorColor(SkinUIButtonFont);
                // Three sample buttons show the UIBG, UIHighlight and UIHighlightAlt backgrounds
                // of the current skin.
                Log(29, d - 6, IsChinese ? " 按 钮 " : " Buttn ");
                LogBG(29, d - 6, SkinUIBG, 7);

                SetCursorColor(SkinUIButtonFont);
                Log(29, d - 5, IsChinese ? " 安 钮 " : " Bottn ");
                LogBG(29, d - 5, SkinUIHighlight, 7);

                SetCursorColor(SkinUIButtonFont);
                Log(29, d - 4, IsChinese ? " 安 丑 " : " Bottm ");
                LogBG(29, d - 4, SkinUIHighlightAlt, 7);

                needPaintFlag = false;
            }
            // Frames advance here whether or not anything was drawn.
            yield return toNextFrame;
        }
        // Clears the touch that closed the shop and saves the chosen skinIndex.
        ClearTouch();
        SaveData();
    }


    //游戏过程
    private IEnumerator Game()
    {
        WaitForEndOfFrame toNextFrame = new WaitForEndOfFrame();

        // Coins paid out if the player beats the AI; shown on screen during the game.
        int reward = 0;

        // True only when the stake was actually deducted, which decides the stake label.
        bool gambled = false;

        bool blackTurn = true;

        bool repaintFlag = true;
        // Mode flags are captured once; gameMode stays as it was until the end of this method.
        bool isSingle = gameMode == GameMode.Single;
        bool isChallenge = gameMode == GameMode.Challenge;

        // The cursor is hidden until the first board touch, D-pad or OK press.
        bool showStageCursor = false;
        // While no note has been placed, the AI opens in the centre instead of asking GomokuAI.
        bool firstPlay = true;
        // Set after an AI move so the repaint flashes where the AI played.
        bool highLightLastNoteFlag = false;

        // Counts undos this game; each undo costs 10 coins more than the last in AI modes.
        int undoNum = 0;

        int stageSize = StageSize;
        // Screen rectangle of the board; with 19 cells this is columns 1 to 38 and rows 3 to 21.
        int stageL = 1;
        int stageR = 1 + stageSize * 2 - 1;
        int stageU = 3;
        int stageD = 3 + stageSize - 1;

        //AI随机延时
        float aiWaitTimeMin = 0.1f;
        // The AI waits a random 0.1 to 0.4 s before its note is announced.
        float aiWaitTimeMax = 0.4f;
        float aiWaitTime = 0;

        //初始化
        gameResult = GameResult.None;

        // A fresh empty board each game; the cursor setters below depend on it already existing.
        stageNotes = new GomokuNote[stageSize, stageSize];

        // Starts the cursor on the centre cell.
        StageCursorX = stageSize / 2;
        StageCursorY = stageSize / 2;
        undoStack.Clear();

        if (isSingle)
        {
            // The stake is taken only if coins cover it; otherwise the game is played for the base
            // reward. For example, with gamble 30 and 20 coins nothing is deducted, and the reward
            // is GetReward(0) = 10.
            if (coin >= gamble)
            {
                reward = GetReward(gamble);
                gambled = true;
                Lost(gamble);
            }
            else
            {
                reward = GetReward(0);
            }

            // Single-player uses the difficulty chosen in Setting.
            GomokuAI.Difficulty = aiDifficulty;
        }

        if (isChallenge)
        {
            // Challenges override reward, AI difficulty and the player's colour from the challenge
            // data.
            reward = CurrentChallenge.Reward;
            GomokuAI.Difficulty = CurrentChallenge.Difficulty;
            playerIsBlack = CurrentChallenge.PlayerIsBlack;
        }

        // The AI's opening move is immediate when it plays black; otherwise its first reply gets a
        // random delay.
        aiWaitTime = playerIsBlack ? UnityEngine.Random.Range(aiWaitTimeMin, aiWaitTimeMax) : 0;

        Clear();
        ClearTouch();

        while (true)
        {
            //对战模式
            //AI行动
            if ((isSingle || isChallenge) && blackTurn != playerIsBlack)
            {
                // The AI moves in the same frame its turn begins, before any touch handling, so
                // touches are ignored while it plays.
                int aiX = 0;
                int aiY = 0;

                // First move of the game goes to the centre cell; every later move asks GomokuAI
                // for a position.
                if (!firstPlay)
                {
                    GomokuAI.Play(stageNotes, blackTurn, out aiX, out aiY);
                }
                else
                {
                    aiX = StageSize / 2;
                    aiY = StageSize / 2;
                }

                // If the cell is taken, the turn is not passed and the next frame asks the AI
                // again.
                if (TryPlayNote(aiX, aiY, blackTurn))
                {
                    // The goal check analyses the player's notes over the whole board, so it runs
                    // after every note, the AI's included.
                    CheckChallengeGoals(!blackTurn);

                    yield return new WaitForSeconds(aiWaitTime);

                    // The AI's note is already on the board; the beep and the following repaint
                    // reveal it after the wait.
                    Beep(4, 0.5f);
                    aiWaitTime = UnityEngine.Random.Range(aiWaitTimeMin, aiWaitTimeMax);

                    // A win is judged from the note just placed; PaintWinNotes blocks until the
                    // player taps.
                    if (GomokuAI.CheckWin(stageNotes, blackTurn, aiX, aiY))
                    {
                        yield return PaintWinNotes(aiX, aiY);

                        gameResult = blackTurn ? GameResult.BlackWin : GameResult.WhiteWin;
                    }
                    else if (CheckTie())
                    {
                        gameResult = GameResult.Tie;
                    }

                    highLightLastNoteFlag = true;

                    // The turn passes even on a decisive move; the loop exits after the final
                    // repaint.
                    blackTurn = !blackTurn;
                    firstPlay = false;
                }
                repaintFlag = true;
            }
            //等待触摸
            else if (CheckTouch(stageL, stageR, stageD, stageU))
            {
                // Each cell is two columns wide and starts at column 1, so for example a touch at
                // column 7, row 8 maps to cell ((7 - 1) / 2, 8 - 3) = (3, 5).
                int stageTouchX = (PointerX - stageL) / 2;
                int stageTouchY = PointerY - stageU;

                if (stageTouchX >= 0 && stageTouchX < stageSize && stageTouchY >= 0 && stageTouchY < stageSize)
                {
                    // Tapping a cell first moves the cursor there; tapping the same cell again
                    // while the cursor is shown places the note.
                    if (showStageCursor && (stageTouchX == StageCursorX && stageTouchY == StageCursorY))
                    {
                        // Placement fails on an occupied cell, which leaves the turn unchanged.
                        if (TryPlayNote(stageTouchX, stageTouchY, blackTurn))
                        {
                            CheckChallengeGoals(blackTurn);

                            Beep(5, 0.5f);
                            if (GomokuAI.CheckWin(stageNotes, blackTurn, stageTouchX, stageTouchY))
                            {
                                yield return PaintWinNotes(stageTouchX, stageTouchY);

                                gameResult = blackTurn ? GameResult.BlackWin : GameResult.WhiteWin;
                            }
                            else if (CheckTie())
                            {
                                gameResult = GameResult.Tie;
                            }

                            blackTurn = !blackTurn;
                            firstPlay = false;
                        }
                    }
                    else
                    {
                        // A tap on a different cell only moves the cursor and shows it.
                        Beep(3, 0.5f);

                        StageCursorX = stageTouchX;
                        StageCursorY = stageTouchY;
                    }

                    showStageCursor = true;
                    repaintFlag = true;
                }
            }
            else if (Touched)
            {
                // D-pad pads are tested in a fixed order; a press moves the cursor one cell,
                // flashes the pad for 0.05 s, and the repaint below draws it unhighlighted again.
                if (CheckDPadU())
                {
                    Beep(3, 0.5f);
                    StageCursorY--;

                    PaintDPadsU(true);
                    showStageCursor = true;
                    yield return new WaitForSeconds(0.05f);
                }
                else if (CheckDPadD())
                {
                    Beep(3, 0.5f);
                    StageCursorY++;

                    PaintDPadsD(true);
                    showStageCursor = true;
                    yield return new WaitForSeconds(0.05f);
                }
                else if (CheckDPadL())
                {
                    Beep(3, 0.5f);
                    StageCursorX--;

                    PaintDPadsL(true);
                    showStageCursor = true;
                    yield return new WaitForSeconds(0.05f);
                }
                else if (CheckDPadR())
                {
                    Beep(3, 0.5f);
                    StageCursorX++;

                    PaintDPadsR(true);
                    showStageCursor = true;
                    yield return new WaitForSeconds(0.05f);
                }
                else if (CheckOKButton())
                {
                    // The first OK press only reveals the cursor; later presses place the current
                    // player's note at the cursor.
                    Beep(2, 0.5f);

                    if (showStageCursor)
                    {
                        if (TryPlayNote(stageCursorX, stageCursorY, blackTurn))
                        {
                            CheckChallengeGoals(blackTurn);

                            Beep(5, 0.5f);
                            if (GomokuAI.CheckWin(stageNotes, blackTurn, stageCursorX, stageCursorY))
                            {
                                yield return PaintWinNotes(stageCursorX, stageCursorY);

                                gameResult = blackTurn ? GameResult.BlackWin : GameResult.WhiteWin;
                            }
                            else if (CheckTie())
                            {
                                gameResult = GameResult.Tie;
                            }

                            blackTurn = !blackTurn;
                            firstPlay = false;
                        }
                    }
                    else
                    {
                        Beep(3, 0.5f);
                        showStageCursor = true;
                    }

                    PaintOKButton(true);

                    yield return new WaitForSeconds(0.05f);
                }
                else if (isChallenge && CheckGoalsButton())
                {
                    // Challenge-only Goals button: clears the screen and shows the goals with live
                    // board analysis, then the board is redrawn.
                    Beep(5, 0.5f);
                    repaintFlag = true;
                    PaintGoalsButton(true);
                    yield return new WaitForSeconds(0.15f);
                    Clear();
                    yield return ShowingGoals(5, Height - 1, challengeIndex, false);
                    Clear();
                }
                else if (CheckTouch(11, 18, 1, 1))
                {
                    // The undo button only beeps when there is nothing to undo.
                    Beep(5, 0.5f);
                    if (undoStack.Count > 0)
                    {
                        LogBG(11, 1, SkinUIHighlight, 8);
                        yield return new WaitForSeconds(0.12f);
                        Clear();
                        PaintCoin(false);

                        // Undo is free in 2-player mode; in AI modes the cost is undoNum * 10, so
                        // the first undo costs 0, the second 10 and the third 20.
                        int undoCost = (isSingle || isChallenge) ? (undoNum * 10) : 0;
                        string costStr = undoCost == 0 ? string.Empty : (IsChinese ? " 金币 -" : " Coin -") + undoCost.ToString();
                        string labelUndo = coin >= undoCost ? (IsChinese ? "确认悔棋?" : "Undo really?") + costStr : (IsChinese ? "金币不足" : "Not enough coin.");
                        // When affordable the window offers Cancel and OK, with OK running the
                        // undo; otherwise it shows a single OK that only beeps, so no undo
                        // happens.
                        yield return ConfirmWindow((coin >= undoCost), labelUndo, coin >= undoCost ? IsChinese ? " 取 消 " : " Cancel " : IsChinese ? " 确 认 " : " O K ", IsChinese ? " 确 认 " : " O K ", IsChinese ? 2 : 0, IsChinese ? 2 : 0, () =>
                        {
                            Beep(1, 0.5f);
                        },
                        () =>
                        {
                            Beep(5, 0.5f);
                            // Removes the latest note and gives its turn back.
                            TryUndo();

                            blackTurn = !blackTurn;

                            // In AI modes a second note is removed so the player's own last move
                            // is taken back and it is the player's turn again; when only one note
                            // was on the stack, just that note goes and the turn returns to
                            // whoever placed it.
                            if (undoStack.Count > 0)
                            {
                                if (isSingle || isChallenge)
                                {
                                    TryUndo();
                                    blackTurn = !blackTurn;
                                }
                            }

                            // Counted and charged only after confirmation; the cost was checked
                            // against the balance before the window opened.
                            undoNum++;
                            Lost(undoCost);

                            // Moves the cursor to the newest remaining note, or to the centre once
                            // the board is empty.
                            if (undoStack.Count > 0)
                            {
                                Vector3Int lastNote = undoStack.Peek();
                                StageCursorX = lastNote.x;
                                StageCursorY = lastNote.y;
                            }
                            else
                            {
                                StageCursorX = stageSize / 2;
                                StageCursorY = stageSize / 2;
                            }

                            showStageCursor = true;
                        }, -3, true);
                    }
                }
                else if (CheckTouch(0, Width - 1, Height - 1, stageD) && showStageCursor)
                {
                    Beep(1, 0.5f);
                    showStageCursor = false;
                }

                // Any touch outside the board forces a repaint, which also clears pad highlights.
                repaintFlag = true;
            }

            //检查返回按键
            if (CheckBackButton(false))
            {
                // The game's Back button sits on the top row; it or Esc opens a confirmation
                // rather than leaving at once.
                Beep(1, 0.5f);

                Clear();
                bool quit = false;
                Clear(0, Width, 0, Height);
                // Cancel on the left keeps playing and Back on the right quits; Esc or a touch
                // outside leaves quit false.
                yield return ConfirmWindow(true, IsChinese ? "确认结束游戏?" : "Back to menu?", IsChinese ? " 取 消 " : " Cancel ", IsChinese ? " 结 束 " : " Back ", IsChinese ? 2 : 0, IsChinese ? 2 : 0, () =>
                {
                    quit = false;
                    Beep(5, 0.5f);
                },
                () =>
                {
                    quit = true;
                    Beep(1, 0.5f);
                }, -3, true);

                if (quit)
                {
                    // Resetting the result skips the results screen below.
                    gameResult = GameResult.None;
                    break;
                }

                repaintFlag = true;
            }

            if (repaintFlag)
            {
                // Redraws the board and every control each time anything changed.
                PaintChessboard(showStageCursor);
                PaintBackButton(false);
                PaintDPads();
                PaintOKButton();

                if (isChallenge)
                {
                    PaintGoalsButton();
                }

                //悔棋
                SetCursorColor(SkinUIButtonFont);
                Log(11, 1, IsChinese ? " 悔  棋" : "  Undo");
                // The undo background turns to the alternate colour when the stack is empty.
                LogBG(11, 1, undoStack.Count > 0 ? SkinUIBG : SkinUIBGAlt, 8);

                //当前执子
                SetCursorColor(SkinBlackNote);
                Log(IsChinese ? 24 : 22, 1, BlackNoteString);
                SetCursorColor(SkinWhiteNote);
                Log(IsChinese ? 27 : 25, 1, WhiteNoteString);
                SetCursorColor(SkinUIFontAlt);
                // The marker sits under the glyph of the side to move.
                Log(IsChinese ? 24 : 22, 2, blackTurn ? "▲   " : "   ▲");

                //总结信息
                SetCursorColor(SkinUIFontAlt);
                // When the stake was not deducted, the label shows 00 instead of the configured
                // gamble.
                string gambledLabel = gambled ? (IsChinese ? "赌 " : "Gamble ") + gamble.ToString("00") : (IsChinese ? "赌 00" : "Gamble 00");
                string winLabel = (IsChinese ? "赢 " : "Win ") + reward.ToString("00");
                Log(IsChinese ? Width - 7 : Width - 11, 1, gambledLabel);
                Log(IsChinese ? Width - 7 : Width - 8, 2, winLabel);

                // Coins are drawn on the top row and trimmed to 999+ so they do not collide with
                // other labels.
                PaintCoin(false, true);

                // The last-move flash is skipped once the game is over.
                if (gameResult == GameResult.None && highLightLastNoteFlag)
                {
                    yield return HighLightLastNote();
                    highLightLastNoteFlag = false;
                }

                repaintFlag = false;
            }

            // Exits only after a repaint, so the final board is visible behind the results window.
            if (gameResult != GameResult.None)
            {
                break;
            }

            // Drops any touch left over before the next frame.
            ClearTouch();
            yield return toNextFrame;
        }

        // This is the first goal check with gameResult set, so the Win condition can only complete
        // here; the checks after each move ran before the result was known.
        CheckChallengeGoals(blackTurn);

        //BB结算页面
        if (gameResult != GameResult.None)
        {
            // The winner is judged against the player's colour; a tie is never a win.
            bool playerWin = (gameResult == GameResult.BlackWin && playerIsBlack) || (gameResult == GameResult.WhiteWin && !playerIsBlack);

            if (playerWin)
            {
                if (isSingle || isChallenge)
                {
                    // Coins are paid only in AI modes.
                    Earn(reward);
                }
            }

            // The ad offer is the larger of 20 and the game reward after a win, and 20 otherwise;
            // for example, a win worth 23 offers 23, a win worth 12 offers 20, and a loss offers
            // 20.
            int adReward = playerWin ? Mathf.Max(20, reward) : 20;

            string text = string.Empty;
            string chineseText = string.Empty;
            string adButtonLabel = IsChinese ? " 再加" + adReward + "币 " : adReward + " More Coins ";
            string okButtonLabel = IsChinese ? " 确 认 " : " O K ";

            // In 2-player mode the message names the winning colour; otherwise it speaks to the
            // player and states the reward.
            if (gameMode == GameMode.Double)
            {
                text = gameResult == GameResult.Tie ? "Tie...Nobody is winner." : (gameResult == GameResult.BlackWin ? "Black is winner!!" : "White is winner...");
                chineseText = gameResult == GameResult.Tie ? "平局" : (gameResult == GameResult.BlackWin ? "黑棋赢了" : "白棋赢了");
            }
            else
            {
                text = gameResult == GameResult.Tie ? "Tie...Nobody is winner." : (playerIsBlack == (gameResult == GameResult.BlackWin) ? "You are winner!! Coin+" + reward.ToString() : "You are not a winner...");
                chineseText = gameResult == GameResult.Tie ? "平局" : (playerIsBlack == (gameResult == GameResult.BlackWin) ? "你赢了,金币+" + reward.ToString() : "你输了");
            }

            Clear();

            bool gotoAD = false;

            // With an ad ready, the left button offers extra coins through action and the right OK
            // declines; without one there is a single OK whose action sets gotoAD to false because
            // IsReady is false.
            yield return ConfirmWindow(ADManager.IsReady, IsChinese ? chineseText : text, ADManager.IsReady ? adButtonLabel : okButtonLabel, ADManager.IsReady ? okButtonLabel : string.Empty, IsChinese ? ADManager.IsReady ? 3 : 2 : 0, (IsChinese && ADManager.IsReady) ? 2 : 0, () =>
            {
                Beep(5, 0.5f);
                gotoAD = ADManager.IsReady;
            },
            () =>
            {
                Beep(5, 0.5f);
                gotoAD = false;
            }, -3, false);

            // Runs the full-screen ad flow for the offered coins only if the ad button was chosen.
            if (gotoAD)
            {
                yield return WatchingAD(true, adReward);
            }
        }

        // Clears the history so nothing from this game leaks into the next, and returns MainLoop
        // to the menu.
        undoStack.Clear();
        gameMode = GameMode.None;
    }

    /// <summary>
    /// 广告
    /// </summary>
    /// <param name="fullScreen"></param>
    /// <param name="reward"></param>
    /// <returns></returns>
    private IEnumerator WatchingAD(bool fullScreen, int reward)
    {
        // Negative rewards become 0.
        reward = Mathf.Max(0, reward);
        // Full-screen mode uses the whole grid; otherwise only the bottom 18-row panel is cleared
        // and used.
        int u = fullScreen ? 0 : Height - 18;
        int d = Height;
        int l = 0;
        int r = Width - 1;

        WaitForEndOfFrame toNextFrame = new WaitForEndOfFrame();

        // Reset before ShowAD so a result from an earlier request cannot end this wait early.
        lastAdSucceeded = null;
        ADManager.ShowAD();

        Clear(l, r, u, d);
        Log(l + 3, u + 5, IsChinese ? "广告准备中..." : "Preparing for AD...");
        ClearTouch();

        // Waits one frame at a time until one of the handlers registered in InitAD sets the
        // result.
        while (true)
        {
            if (lastAdSucceeded != null)
            {
                break;
            }

            yield return toNextFrame;
        }

        Clear(l, r, u, d);
        // Coins are added only on success; the coin display is redrawn in either case.
        if (lastAdSucceeded != null && lastAdSucceeded.Value)
        {
            Earn(reward);
        }
        PaintCoin();

        // Single-button window, so the null actionAlt is never called; full-screen mode raises the
        // window by three rows.
        yield return ConfirmWindow(false, lastAdSucceeded != null && lastAdSucceeded.Value ? (IsChinese ? "完成广告,获得金币" + reward + "个." : "AD done. Got " + reward + " coins.") : (IsChinese ? "广告失败,未获得广告金币." : "AD failed. No ad coins."), IsChinese ? " 确 认 " : " O K ", string.Empty, IsChinese ? 2 : 0, 0, () =>
        {
            Beep(5, 0.5f);
        },
        null, fullScreen ? -3 : 0, false);
    }

    /// <summary>
    /// 显示挑战信息
    /// </summary>
    /// <param name="u"></param>
    /// <param name="d"></param>
    /// <param name="challengeID"></param>
    /// <param name="menu"></param>
    /// <returns></returns>
    private IEnumerator ShowingGoals(int u, int d, int challengeID, bool menu)
    {
        // Drops the touch that opened this screen so it does not close it immediately.
        ClearTouch();
        // Starting above 0.5 makes the tap prompt draw on the first frame.
        float lastFreshTipTime = 1;
        WaitForEndOfFrame toNextFrame = new WaitForEndOfFrame();
        ChallengeData challengeData = m_ChallengeData[challengeID];

        GomokuAI.CombleInfo info = null;
        // Only in-game calls analyse the board; from the menu info stays null, so no progress
        // values are shown and the board is not read, which matters because stageNotes may still
        // be null before the first game.
        if (!menu)
        {
            info = GomokuAI.AnalyseComble(stageNotes, playerIsBlack ? GomokuNote.Black : GomokuNote.White);
        }

        string name = IsChinese ? challengeData.NameChinese : challengeData.Name;
        SetCursorColor(SkinUIFont);
        // Centres the name, counting each Chinese character as two columns; for example, a
        // 10-character English name on a 40-column grid starts at column 15.
        Log((Width - (IsChinese ? 2 : 1) * name.Length) / 2, u, name);

        string difStrCH = challengeData.Difficulty == AIDifficulty.Easy ? "简单" : (challengeData.Difficulty == AIDifficulty.Normal ? "普通" : "困难");
        string difStr = challengeData.Difficulty == AIDifficulty.Easy ? "Easy" : (challengeData.Difficulty == AIDifficulty.Normal ? "Normal" : "Hard");
        SetCursorColor(SkinUIFont);
        Log(2, u + 2, IsChinese ? "难度:" : "Diff:");
        // Continues on the same line after the label.
        Log(IsChinese ? difStrCH : difStr);
        SetCursorColor(SkinUIFont);
        Log(15, u + 2, (IsChinese ? "奖励:" : "Reward:") + challengeData.Reward.ToString("00"));
        SetCursorColor(SkinUIFont);
        Log(28, u + 2, IsChinese ? challengeData.PlayerIsBlack ? "玩家先行" : "对手先行" : challengeData.PlayerIsBlack ? "Player First" : "AI First");

        // One line per condition, two rows apart, starting five rows below the title.
        for (int i = 0; i < challengeData.ChallengeConditionDatas.Length; i++)
        {
            ChallengeConditionData subData = challengeData.ChallengeConditionDatas[i];
            bool done = challengeConditionDone[challengeID][i];
            // Progress is shown only for conditions not yet completed.
            string goal = GetGoalContent(subData.Condition, subData.Num, !done, (playerIsBlack ? GomokuNote.Black : GomokuNote.White), info);
            SetCursorColor(done ? SkinUIHighlight : SkinUIFont);
            Log(2, u + 5 + i * 2, (done ? "★ " : "☆ ") + goal + (done ? " ✔" : string.Empty));
        }

        while (true)
        {
            // Redraws the prompt about every 0.5 s, with its colour depending on which half of the
            // current second it is.
            if (lastFreshTipTime > 0.5f)
            {
                SetCursorColor(UnityEngine.Time.time % 1 > 0.5f ? SkinUIFont : SkinUIHighlight);
                Log(Width / 2 - 7, d - 2, IsChinese ? " 点击屏幕继续 " : "Tap to Continue");
                lastFreshTipTime -= 0.5f;
            }

            lastFreshTipTime += UnityEngine.Time.deltaTime;

            // Any touch or Esc closes the screen.
            if (Touched || EscDown)
            {
                break;
            }

            yield return toNextFrame;
        }

        ClearTouch();
        Beep(1, 0.5f);
    }

    /// <summary>
    /// 确认窗口
    /// </summary>
    /// <param name="twoActions"></param>
    /// <param name="text"></param>
    /// <param name="label"></param>
    /// <param name="labelAlt"></param>
    /// <param name="buttonWidthAdd"></param>
    /// <param name="buttonAltWidthAdd"></param>
    /// <param name="action"></param>
    /// <param name="actionAlt"></param>
    /// <returns></returns>
    private IEnumerator ConfirmWindow(bool twoActions, string text, string label, string labelAlt, int buttonWidthAdd, int buttonAltWidthAdd, Action action, Action actionAlt, int offsetY = 0, bool highlightAlt = true)
    {
        // Window layout: the title bar is on row u+4, the body on rows u+5 to u+9, the text on u+6
        // and the buttons on u+8; offsetY moves the whole window up or down.
        int u = Height - 18 + offsetY;
        int d = Height;
        // Button widths are label length plus the extra passed in; callers pass 2 or 3 for Chinese
        // labels so the background covers them.
        int buttonWidth = label.Length + buttonWidthAdd;
        int buttonAltWidth = labelAlt.Length + buttonAltWidthAdd;
        // Buttons end at column Width - 5 in both layouts; with Width 40 and a single 5-wide
        // label, buttonX is 40 - 5 - 5 = 30, and with two buttons there is a two-column gap
        // between them.
        int buttonX = twoActions ? Width - 7 - buttonWidth - buttonAltWidth : Width - 5 - buttonWidth;

        WaitForEndOfFrame toNextFrame = new WaitForEndOfFrame();

        // Paints the title bar and the five body rows across the full window width.
        LogBG(3, u + 4, SkinUITitle, Width - 6);
        for (int i = u + 5; i < u + 10; i++)
        {
            LogBG(3, i, SkinUIWindow, Width - 6);
        }
        SetCursorColor(SkinUIFont);
        Log(4, u + 6, text);
        if (twoActions)
        {
            SetCursorColor(SkinUIButtonFontAlt);
            Log(buttonX, u + 8, label);
            LogBG(buttonX, u + 8, SkinUIBG, buttonWidth);

            // highlightAlt decides whether the right-hand button gets the highlight colours or the
            // plain ones.
            SetCursorColor(highlightAlt ? SkinUIButtonFont : SkinUIButtonFontAlt);
            Log(buttonX + 2 + buttonWidth, u + 8, labelAlt);
            LogBG(buttonX + 2 + buttonWidth, u + 8, highlightAlt ? SkinUIHighlight : SkinUIBG, buttonAltWidth);

        }
        else
        {
            SetCursorColor(SkinUIButtonFontAlt);
            Log(buttonX, u + 8, label);
            LogBG(buttonX, u + 8, SkinUIBG, buttonWidth);
        }

        // Drops the touch that opened the window.
        ClearTouch();

        while (true)
        {
            // Esc closes without running either action.
            if (EscDown)
            {
                Beep(1, 0.5f);

                break;
            }

            if (Touched)
            {
                // Touches inside the window are tested against the buttons; each button's hit area
                // extends one row above and below its label.
                if (CheckTouch(3, Width - 4, u + 9, u + 4))
                {
                    if (twoActions)
                    {
                        // The action runs before the blink, so any state it sets is in place when
                        // the caller resumes.
                        if (CheckTouch(buttonX, buttonX + buttonWidth - 1, u + 9, u + 7))
                        {
                            action();
                            yield return LogBGBlink(buttonX, u + 8, buttonWidth, buttonWidth, SkinUIHighlight, SkinUIBG, 0.4f, 4);

                            break;
                        }
                        if (CheckTouch(buttonX + 2 + buttonWidth, buttonX + 1 + buttonWidth + buttonAltWidth, u + 9, u + 7))
                        {
                            actionAlt();
                            yield return LogBGBlink(buttonX + 2 + buttonWidth, u + 8, buttonAltWidth, buttonAltWidth, SkinUIHighlight, SkinUIBG, 0.4f, 4);

                            break;
                        }
                    }
                    else
                    {
                        if (CheckTouch(buttonX, buttonX + buttonWidth - 1, u + 9, u + 7))
                        {
                            action();
                            yield return LogBGBlink(buttonX, u + 8, buttonWidth, buttonWidth, SkinUIHighlight, SkinUIBG, 0.4f, 4);

                            break;
                        }
                    }
                }
                else
                {
                    // A touch outside the window closes it without running either action.
                    Beep(1, 0.5f);

                    break;
                }

                // A touch inside the window that missed both buttons is discarded and the window
                // stays open.
                ClearTouch();
            }

            yield return toNextFrame;
        }

        // Clears the closing touch so the caller does not react to it.
        ClearTouch();
    }
    #endregion

    #region FUNCTIONS
    /// <summary>
    /// 消费
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    private bool TryBuy(int price)
    {
        // Negative prices count as free.
        price = Mathf.Max(price, 0);
        if (coin >= price)
        {
            // Deducts and saves in one step; if coins fall short, nothing changes and false is
            // returned.
            coin = coin - price;
            SaveCoin();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 消费
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    private void Lost(int price)
    {
        // Deducts without checking the balance; in Game, the stake is taken only when coins cover
        // it, and the undo charge runs only after the affordability check.
        coin = coin - price;
        SaveCoin();
    }

    /// <summary>
    /// 获得
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    private void Earn(int price)
    {
        // Adds and saves immediately.
        coin = coin + price;
        SaveCoin();
    }

    /// <summary>
    /// 保存金币
    /// </summary>
    private void SaveCoin()
    {
        // Writes and flushes the balance at once, so coins survive even if the app is killed
        // before OnApplicationQuit.
        ObscuredPrefs.SetInt("Level.coin", coin);
        ObscuredPrefs.Save();
    }

    /// <summary>
    /// 获得奖励
    /// </summary>
    /// <returns></returns>
    private int GetReward(int _gamble)
    {
        // Reward is the stake times the difficulty's multiplier plus 10, truncated; for example,
        // gamble 10 with multiplier 1.3 gives (int)(13 + 10) = 23, and gamble 0 gives 10 at any
        // difficulty.
        return (int)(_gamble * GAMBLE_REWARD_SCALE[(int)aiDifficulty] + 10);
    }

    /// <summary>
    /// 走子
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="isBlack"></param>
    private bool TryPlayNote(int x, int y, bool isBlack)
    {
        // Callers pass coordinates already inside the board; an occupied cell is rejected without
        // recording anything.
        if (stageNotes[x, y] == GomokuNote.None)
        {
            stageNotes[x, y] = isBlack ? GomokuNote.Black : GomokuNote.White;
            // The stack entry is what undo, the last-move flash and the cursor reset read back.
            undoStack.Push(new Vector3Int(x, y, isBlack ? 0 : 1));
            return true;
        }
        return false;
    }

    /// <summary>
    /// 尝试悔棋
    /// </summary>
    private void TryUndo()
    {
        // Does nothing on an empty stack; the coordinates are clamped to the current board before
        // the cell is cleared.
        if (undoStack.Count > 0)
        {
            Vector3Int undoNote = undoStack.Pop();
            undoNote.x = Mathf.Clamp(undoNote.x, 0, stageNotes.GetLength(0) - 1);
            undoNote.y = Mathf.Clamp(undoNote.y, 0, stageNotes.GetLength(1) - 1);
            stageNotes[undoNote.x, undoNote.y] = GomokuNote.None;
        }
    }

    /// <summary>
    /// 检查平局
    /// </summary>
    private bool CheckTie()
    {
        // A tie means no empty cell remains; callers test for a win first, so a winning final note
        // is not reported as a tie.
        int stageSize = stageNotes.GetLength(0);
        for (int y = 0; y < stageSize; y++)
        {
            for (int x = 0; x < stageSize; x++)
            {
                if (stageNotes[x, y] == GomokuNote.None)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 检查挑战条件
    /// </summary>
    private void CheckChallengeGoals(bool blackTurn)
    {
        // Only challenge games have goals to score.
        if (gameMode != GameMode.Challenge)
        {
            return;
        }

        GomokuNote playerNote = playerIsBlack ? GomokuNote.Black : GomokuNote.White;
        // Line and pattern counts are for the player's colour only.
        GomokuAI.CombleInfo info = GomokuAI.AnalyseComble(stageNotes, playerNote);

        for (int i = 0; i < CurrentChallenge.ChallengeConditionDatas.Length; i++)
        {
            // Completed conditions are never rechecked or reset.
            if (challengeConditionDone[challengeIndex][i])
            {
                continue;
            }

            ChallengeConditionData subData = CurrentChallenge.ChallengeConditionDatas[i];

            bool done = false;

            int size = StageSize;

            switch (subData.Condition)
            {
                case ChallengeCondition.None:
                default:
                    done = false;
                    break;
                case ChallengeCondition.Win:
                    // Only true after Game has set the result, which happens in the check after
                    // the game loop.
                    done = (gameResult == GameResult.BlackWin && playerIsBlack) || (gameResult == GameResult.WhiteWin && !playerIsBlack);
                    break;
                case ChallengeCondition.Occupy:
                    // Occupancy is the player's note count as a percentage of all cells; on a 19 x
                    // 19 board, 37 notes give 37 / 361 * 100 = 10.2, which meets a goal of 10.
                    done = (((float)info.NoteNum / (size * size)) * 100) >= subData.Num;
                    break;
                case ChallengeCondition.OccupyCorner:
                    // Counts how many of the four corner cells hold the player's notes.
                    done = GetCornerCount(playerNote) >= subData.Num;
                    break;
                case ChallengeCondition.Comble3:
                    done = info.Comble3 >= subData.Num;
                    break;
                case ChallengeCondition.Comble4:
                    done = info.Comble4 >= subData.Num;
                    break;
                case ChallengeCondition.Live3:
                    done = info.Live3 >= subData.Num;
                    break;
                case ChallengeCondition.Live4:
                    done = info.Live4 >= subData.Num;
                    break;
                case ChallengeCondition.Dush3:
                    done = info.Dush3 >= subData.Num;
                    break;
                case ChallengeCondition.Dush4:
                    done = info.Dush4 >= subData.Num;
                    break;
                case ChallengeCondition.LiveJump3:
                    done = info.LiveJump3 >= subData.Num;
                    break;
                case ChallengeCondition.LiveJump4:
                    done = info.LiveJump4 >= subData.Num;
                    break;
                case ChallengeCondition.Live3_Live3:
                    done = info.Live3_Live3 >= subData.Num;
                    break;
                case ChallengeCondition.Dush4_Live3:
                    done = info.Dush4_Live3 >= subData.Num;
                    break;
                case ChallengeCondition.Dush4_Dush4:
                    done = info.Dush4_Dush4 >= subData.Num;
                    break;
            }

            if (done)
            {
                challengeConditionDone[challengeIndex][i] = true;

                // Each newly completed condition is saved immediately under a key made from the
                // challenge and condition positions.
                ObscuredPrefs.SetBool("Level.challengeConditionDone." + challengeIndex + "." + i, true);
                ObscuredPrefs.Save();
            }
        }
    }
    #endregion

    #region IO
    /// <summary>
    /// 加载数据
    /// </summary>
    private void LoadData()
    {
        // Clamped so CurrentSkin stays inside m_Skins even if the skin list has shrunk since the
        // value was saved.
        skinIndex = Mathf.Clamp(PlayerPrefs.GetInt("Level.skinIndex", skinIndex), 0, m_Skins.Length - 1);

        // Read without clamping; Setting keeps it within 0 to 10 once the player changes it.
        volume = PlayerPrefs.GetInt("Level.volume", volume);
        SetBeepVolume(volume);

        //Coins
        coin = ObscuredPrefs.GetInt("Level.coin", coin);

        gamble = PlayerPrefs.GetInt("Level.gamble", gamble);

        // Cast without a range check; an unknown value falls through the difficulty switches.
        aiDifficulty = (AIDifficulty)(PlayerPrefs.GetInt("Level.difficulty", (int)aiDifficulty));

        //Challenge
        challengeUnlocked = new ObscuredBool[m_ChallengeData.Length];
        // Challenges with no unlock price are always unlocked regardless of saved flags; saved
        // flags are keyed by array position.
        for (int i = 0; i < challengeUnlocked.Length; i++)
        {
            if (m_ChallengeData[i].UnlockPrice > 0)
            {
                challengeUnlocked[i] = ObscuredPrefs.GetBool("Level.challengeUnlocked." + i, false);
            }
            else
            {
                challengeUnlocked[i] = true;
            }
        }


        //Skin
        skinUnlocked = new ObscuredBool[m_Skins.Length];
        // Same rule for skins: free ones are always unlocked, so a free skin is always available.
        for (int i = 0; i < skinUnlocked.Length; i++)
        {
            if (m_Skins[i].UnlockPrice > 0)
            {
                skinUnlocked[i] = ObscuredPrefs.GetBool("Level.skinUnlocked." + i, false);
            }
            else
            {
                skinUnlocked[i] = true;
            }
        }

        //Challenge condition
        challengeConditionDone = new ObscuredBool[m_ChallengeData.Length][];
        // Each challenge gets one flag per condition in its data, read from keys indexed by
        // challenge and condition position.
        for (int i = 0; i < m_ChallengeData.Length; i++)
        {
            int len = m_ChallengeData[i].ChallengeConditionDatas.Length;
            challengeConditionDone[i] = new ObscuredBool[len];

            for (int j = 0; j < len; j++)
            {
                challengeConditionDone[i][j] = ObscuredPrefs.GetBool("Level.challengeConditionDone." + i + "." + j, false);
            }
        }

    }

    /// <summary>
    /// 保存数据
    /// </summary>
    private void SaveData()
    {
        // Only the plain settings are saved here; coins, unlocks and completed goals are written
        // to ObscuredPrefs where they change.
        PlayerPrefs.SetInt("Level.skinIndex", skinIndex);
        PlayerPrefs.SetInt("Level.volume", volume);
        PlayerPrefs.SetInt("Level.gamble", gamble);
        PlayerPrefs.SetInt("Level.difficulty", (int)aiDifficulty);

        PlayerPrefs.Save();
    }

    #region AD
    /// <summary>
    /// 开始广告初始化
    /// </summary>
    private void InitAD()
    {
        // The handlers only record the outcome; WatchingAD polls lastAdSucceeded each frame to
        // react to it.
        ADManager.OnAdSucceeded += () => { lastAdSucceeded = true; };
        ADManager.OnAdFail += () => { lastAdSucceeded = false; };
    }
    #endregion
    #endregion

    /// <summary>
    /// 绘制标题页
    /// </summary>
    /// <returns></returns>
    private IEnumerator GomokuTitle()
    {
        // Each pause in the intro is one or two 0.1 s waits.
        WaitForSeconds waitFrame = new WaitForSeconds(0.1f);

        // The timed reveal runs only on the first menu and only until a touch; a touch skips the
        // remaining pauses, but everything is still drawn.
        if (firstOpen && !Touched)
        {
            yield return waitFrame;
            yield return waitFrame;
            yield return waitFrame;
        }

        // Applies the skin's background colour before drawing.
        SetCameraBGColor(SkinBG);

        SetPushDirection(' ');
        SetCursorColor(SkinUIFont);
        Log(2, 3, "C");

        if (firstOpen && !Touched)
        {
            Beep(5, 0.5f);
            yield return waitFrame;
            yield return waitFrame;
        }
        // Log without coordinates continues after the previous letter.
        Log("M");
        if (firstOpen && !Touched)
        {
            Beep(4, 0.5f);
            yield return waitFrame;
            yield return waitFrame;
        }
        Log("D");
        if (firstOpen && !Touched)
        {
            Beep(5, 0.5f);
            yield return waitFrame;
            yield return waitFrame;
        }

        SetPushDirection(' ');
        SetCursorColor(SkinUIFont);
        // The game name is followed by m_VersionCode.
        Log(6, 3, (IsChinese ? "五子棋 " : "Gomoku ") + m_VersionCode);

        if (firstOpen && !Touched)
        {
            Beep(1, 0.5f);
            yield return waitFrame;
        }

        SetPushDirection(' ');

        // Fills rows 5 to 9 with the alternate background as a band behind the board art.
        LogBG(0, 5, SkinBGAlt, Width);
        LogBG(0, 6, SkinBGAlt, Width);
        LogBG(0, 7, SkinBGAlt, Width);
        LogBG(0, 8, SkinBGAlt, Width);
        LogBG(0, 9, SkinBGAlt, Width);

        if (firstOpen && !Touched)
        {
            Beep(1, 0.5f);
            yield return waitFrame;
        }

        SetPushDirection(' ');

        SetCursorColor(SkinChessBoard);
        Log(0, 5, "●●●┬┼┬┐┌○○○●┼●┐┌┴┬┬┤");
        Log(0, 6, "├○┼┼●┼┴┤└●├┼┼┴┤┼┬┼●┘");
        Log(0, 7, "├┬○┤●┼┬┤●├┤├┼┬┼┼○┴┼┐");
        Log(0, 8, "├○┼┼●┼┼┤○├┼┼┼┼┼┼┐┌●┤");
        Log(0, 9, "○┴┘├┴┴┼┘○└┴┴┘└┘┼┼┴┼┘");
        // Rows 10 to 12 repeat part of the art in the background colour.
        SetCursorColor(SkinBGAlt);
        Log(0, 10, "○┴┘├┴┴┼┘○└┴┴┘└┘┼┼┴┼┘");
        Log(0, 11, "├○┼┼●┼┼┤○├┼┼┼┼┼┼┐┌●┤");
        Log(0, 12, "├┬○┤●┼┬┤●├┤├┼┬┼┼○┴┼┐");

        SetCursorColor(SkinUIFont);
        Log(26, 5, "║");
        Log(6, 6, "╔═╗(26,6)║");
        Log(6, 7, "║═╗╔╗╔╦╗╔╗║╝║║");
        Log(6, 8, "╚═╝╚╝║║║╚╝║╗╚╝");
        Log(18, 9, "║");
        SetCursorColor(SkinBGAlt);
        Log(18, 10, "║");
        Log(6, 11, "╔═╗╔╗║║║╔╗║╝╔╗");
        Log(6, 12, "║═╝╚╝╚╩╝╚╝║╗║║");

        if (firstOpen && !Touched)
        {
            Beep(1, 0.5f);
            yield return waitFrame;
        }

        SetPushDirection(' ');
        SetCursorColor(SkinUIFont);
        Log(30, 11, IsChinese ? "星河-2018" : "by Aster");

        if (firstOpen && !Touched)
        {
            Beep(1, 0.5f);
            yield return waitFrame;
        }
    }
    #region PAINT

    /// <summary>
    /// 绘制棋盘
    /// </summary>
    private void PaintChessboard(bool showStageCursor)
    {
        // Draws every cell from stageNotes, then overlays the centre mark and cursor.
        SetPushDirection(' ');

        //绘制
        int size = StageSize;
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Empty cells show the board piece for their position; occupied cells show the
                // note glyph in that note's colour.
                if (stageNotes[x, y] == GomokuNote.None)
                {
                    SetCursorColor(SkinChessBoard);
                    Log(x * 2 + 1, y + 3, GetChessboardChar(x, y, size));
                }
                else
                {
                    bool isBlack = stageNotes[x, y] == GomokuNote.Black;
                    SetCursorColor(isBlack ? SkinBlackNote : SkinWhiteNote);
                    Log(x * 2 + 1, y + 3, isBlack ? BlackNoteString : WhiteNoteString);
                }
            }
            LogBG(0, y + 3, ' ', Width);
        }

        //中央点
        if (stageNotes[size / 2, size / 2] == GomokuNote.None)
        {
            // On an empty centre cell, draws the centre mark in its place; for an odd size the
            // centre cell's column (size / 2) * 2 + 1 equals size, as with 19 giving 9 * 2 + 1 =
            // 19.
            SetCursorColor(SkinChessBoard);
            Log(size, size / 2 + 3, "╋");
        }

        if (showStageCursor)
        {
            // The cursor is a two-column background on the selected cell.
            LogBG(StageCursorX * 2 + 1, StageCursorY + 3, SkinCursor, 2);
        }
    }

    /// <summary>
    /// 获得棋盘字符
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    private string GetChessboardChar(int x, int y, int size)
    {
        // Row and column indexes are 0 on the first edge, 2 on the last edge and 1 inside; for
        // example, on a 19-cell board the cell (0, 5) gets [1, 0], the left-edge piece.
        return CHESSBOARD_CHAR[(y >= size - 1 ? 2 : (y > 0 ? 1 : 0)), (x >= size - 1 ? 2 : (x > 0 ? 1 : 0))];
    }

    /// <summary>
    /// 绘制金币
    /// </summary>
    private void PaintCoin(bool down = true, bool trim = false)
    {
        SetCursorColor(SkinUIFont);
        // In trimmed mode balances above 999 appear as 999+; otherwise at least two digits are
        // shown.
        string coinStr = trim && coin > 999 ? "999+" : coin.ToString("00");
        if (IsChinese)
        {
            // The label sits on the bottom row by default and on the top row when down is false;
            // the amount follows it.
            Log(Width - 7, down ? Height - 2 : 0, "币 ");
        }
        else
        {
            Log(Width - 9, down ? Height - 2 : 0, "Coin ");
        }
        Log(coinStr);
    }

    /// <summary>
    /// 绘制连子高亮
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private IEnumerator PaintWinNotes(int x, int y)
    {
        int beepIndex = 0;

        int headX;
        int headY;
        int deltaX;
        int deltaY;

        // Gets the length of the winning line through the cell and its far end; the notes are then
        // walked from that head by subtracting the direction step.
        int num = GomokuAI.GetMaxCombleNum(stageNotes, stageNotes[x, y] == GomokuNote.Black, x, y, out headX, out headY, out deltaX, out deltaY);

        float startTime = Time.time;
        bool starPainted = false;
        bool isBlack = stageNotes[x, y] == GomokuNote.Black;

        ClearTouch();

        while (true)
        {
            SetCursorColor(isBlack ? SkinBlackNote : SkinWhiteNote);
            float time = Time.time - startTime;

            // The line flips between star and plain glyphs every 0.2 s, redrawing only when the
            // phase changes.
            if ((time % 0.4f < 0.2f) != starPainted)
            {
                for (int i = 0; i < num; i++)
                {
                    Log((headX - deltaX * i) * 2 + 1, headY - deltaY * i + 3, starPainted ? (isBlack ? BlackNoteString : WhiteNoteString) : (isBlack ? BlackStarNoteString : WhiteStarNoteString));
                }
                starPainted = !starPainted;
            }

            // Plays WIN_MUSIC entry i once the elapsed time passes i * 0.1 s; zeros are rests and
            // the last entry plays for 0.75 s instead of 0.375 s.
            if (beepIndex < WIN_MUSIC.Length && time > beepIndex * 0.1f)
            {
                if (WIN_MUSIC[beepIndex] != 0)
                {
                    Beep(WIN_MUSIC[beepIndex], beepIndex == WIN_MUSIC.Length - 1 ? 0.75f : 0.375f);
                }

                beepIndex++;
            }

            // Loops until a tap, then beeps and clears that touch so it is not handled as a board
            // tap.
            if (Touched)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        Beep(5, 0.5f);
        ClearTouch();
    }

    /// <summary>
    /// 高亮上一步的棋子
    /// </summary>
    /// <returns></returns>
    private IEnumerator HighLightLastNote()
    {
        // Drops any pending touch before the flash.
        ClearTouch();
        int size = StageSize;

        if (undoStack.Count > 0)
        {
            Vector3Int v = undoStack.Peek();
            // Converts the newest note's cell into screen coordinates using the same mapping as
            // PaintChessboard.
            v.x = Mathf.Clamp(v.x, 0, size - 1) * 2 + 1;
            v.y = Mathf.Clamp(v.y, 0, size - 1) + 3;

            // Alternates between highlight and plain background eight times at 0.05 s each, about
            // 0.4 s in total, then restores the plain background.
            for (int i = 0; i < 8; i++)
            {
                LogBG(v.x, v.y, (i % 2) == 0 ? SkinHighlightNote : SkinBG, 2);
                yield return new WaitForSeconds(0.05f);
            }

            LogBG(v.x, v.y, SkinBG, 2);
        }
    }

    #region OPERATABLES

    /// <summary>
    /// 绘制返回按钮
    /// </summary>
    private void PaintBackButton(bool down = true)
    {
        SetCursorColor(SkinUIButtonFont);
        // The button spans columns 1 to 8, on the bottom row or on row 1 when down is false,
        // matching CheckBackButton.
        Log(1, down ? Height - 2 : 1, IsChinese ? " 返  回 " : "  Back  ");
        LogBG(1, down ? Height - 2 : 1, SkinUIBG, 8);
    }

    /// <summary>
    /// Blinks the same eight-column area that PaintBackButton draws and CheckBackButton tests.
    /// </summary>
    private IEnumerator BlinkBackButton(bool down = true)
    {
        yield return LogBGBlink(1, down ? Height - 2 : 1, 8, 8, SkinUIBG, SkinUIHighlight, 0.4f, 4);
    }

    /// <summary>
    /// 绘制导航键
    /// </summary>
    private void PaintDPads()
    {
        // Draws all four pads unhighlighted; Game redraws a single pad highlighted when it is
        // pressed.
        PaintDPadsU(false);
        PaintDPadsD(false);
        PaintDPadsL(false);
        PaintDPadsR(false);
    }

    /// <summary>
    /// Up pad spans columns 8 to 13 and rows Height-8 to Height-6; highLight swaps its colour for
    /// press feedback.
    /// </summary>
    private void PaintDPadsU(bool highLight = false)
    {
        SetPushDirection(' ');
        SetCursorColor(SkinBG);
        Log(8, Height - 6, "▁▁▁");
        SetCursorColor(highLight ? SkinUIHighlight : SkinUIBGAlt);
        Log(8, Height - 8, "◢█◣");
        LogBG(8 + 2, Height - 8, highLight ? SkinUIHighlight : SkinUIBGAlt, 2);
        LogBG(8, Height - 7, highLight ? SkinUIHighlight : SkinUIBGAlt, 6);
        LogBG(8, Height - 6, highLight ? SkinUIHighlight : SkinUIBGAlt, 6);
        SetCursorColor(SkinUIBG);
        Log(10, Height - 7, "▲");
    }

    /// <summary>
    /// Down pad spans columns 8 to 13 and rows Height-4 to Height-2.
    /// </summary>
    private void PaintDPadsD(bool highLight = false)
    {
        SetCursorColor(highLight ? SkinUIHighlight : SkinUIBGAlt);
        Log(8, Height - 4, "▇▇▇");
        LogBG(8, Height - 3, highLight ? SkinUIHighlight : SkinUIBGAlt, 6);
        SetCursorColor(highLight ? SkinUIHighlight : SkinUIBGAlt);
        Log(8, Height - 2, "◥█◤");
        SetCursorColor(SkinUIBG);
        Log(10, Height - 3, "▼");
    }

    /// <summary>
    /// Left pad spans columns 2 to 5 and rows Height-6 to Height-4.
    /// </summary>
    private void PaintDPadsL(bool highLight = false)
    {
        SetCursorColor(highLight ? SkinUIHighlight : SkinUIBGAlt);
        Log(2, Height - 6, "◢█▊");
        Log(2, Height - 5, "██▊");
        Log(2, Height - 4, "◥█▊");
        LogBG(2 + 2, Height - 5, highLight ? SkinUIHighlight : SkinUIBGAlt, 2);
        SetCursorColor(SkinUIBG);
        Log(2 + 2, Height - 5, "◀");
    }

    /// <summary>
    /// Right pad spans columns 14 to 17 and rows Height-6 to Height-4, starting by painting the
    /// column at 14 in the board background.
    /// </summary>
    private void PaintDPadsR(bool highLight = false)
    {
        SetCursorColor(SkinBG);
        Log(14, Height - 6, "▎");
        Log(14, Height - 5, "▎");
        Log(14, Height - 4, "▎");
        SetCursorColor(highLight ? SkinUIHighlight : SkinUIBGAlt);
        Log(16, Height - 6, "█◣");
        Log(16, Height - 5, "██");
        Log(16, Height - 4, "█◤");
        LogBG(14, Height - 6, highLight ? SkinUIHighlight : SkinUIBGAlt, 4);
        LogBG(14, Height - 5, highLight ? SkinUIHighlight : SkinUIBGAlt, 4);
        LogBG(14, Height - 4, highLight ? SkinUIHighlight : SkinUIBGAlt, 4);
        SetCursorColor(SkinUIBG);
        Log(16, Height - 5, "▶");
    }

    /// <summary>
    /// OK button sits at columns Width-9 to Width-3 and rows Height-6 to Height-4; CheckOKButton
    /// tests a slightly larger area.
    /// </summary>
    private void PaintOKButton(bool highLight = false)
    {
        SetCursorColor(SkinUIButtonFont);
        Log(Width - 9, Height - 5, IsChinese ? " 确 认" : "  O K");
        SetCursorColor(highLight ? SkinUIHighlight : SkinUIBGAlt);
        Log(Width - 9, Height - 6, "◢   ◣");
        Log(Width - 9, Height - 4, "◥   ◤");
        LogBG(Width - 7, Height - 6, highLight ? SkinUIHighlight : SkinUIBGAlt, 3);
        LogBG(Width - 9, Height - 5, highLight ? SkinUIHighlight : SkinUIBGAlt, 7);
        LogBG(Width - 7, Height - 4, highLight ? SkinUIHighlight : SkinUIBGAlt, 3);
    }

    /// <summary>
    /// Goals button sits left of OK at columns Width-18 to Width-12, on the same rows.
    /// </summary>
    private void PaintGoalsButton(bool highLight = false)
    {
        SetCursorColor(SkinUIButtonFont);
        Log(Width - 18, Height - 5, IsChinese ? " 目 标" : " Goals");
        SetCursorColor(highLight ? SkinUIHighlight : SkinUIBGAlt);
        Log(Width - 18, Height - 6, "◢   ◣");
        Log(Width - 18, Height - 4, "◥   ◤");
        LogBG(Width - 16, Height - 6, highLight ? SkinUIHighlight : SkinUIBGAlt, 3);
        LogBG(Width - 18, Height - 5, highLight ? SkinUIHighlight : SkinUIBGAlt, 7);
        LogBG(Width - 16, Height - 4, highLight ? SkinUIHighlight : SkinUIBGAlt, 3);
    }

    /// <summary>
    /// 检查返回按钮
    /// </summary>
    /// <param name="down"></param>
    /// <returns></returns>
    private bool CheckBackButton(bool down = true)
    {
        // Esc counts as Back on every screen that uses this check.
        return CheckTouch(1, 8, down ? Height - 2 : 1, down ? Height - 2 : 1) || EscDown;
    }

    /// <summary>
    /// 检查上导航键
    /// </summary>
    /// <returns></returns>
    private bool CheckDPadU()
    {
        // Hit areas are larger than the drawn pads; Game tests Up, Down, Left and Right in that
        // order, so where areas overlap the earlier pad wins.
        return CheckTouch(8, 13, Height - 6, Height - 9);
    }

    /// <summary>
    /// 检查下导航键
    /// </summary>
    /// <returns></returns>
    private bool CheckDPadD()
    {
        // Covers columns 8 to 13 and rows Height-4 to Height-1.
        return CheckTouch(8, 13, Height - 1, Height - 4);
    }

    /// <summary>
    /// 检查左导航键
    /// </summary>
    /// <returns></returns>
    private bool CheckDPadL()
    {
        // Covers columns 0 to 7 and rows Height-9 to Height-1.
        return CheckTouch(0, 7, Height - 1, Height - 9);
    }

    /// <summary>
    /// 检查右导航键
    /// </summary>
    /// <returns></returns>
    private bool CheckDPadR()
    {
        // Covers columns 14 to 22 and rows Height-9 to Height-1.
        return CheckTouch(14, 22, Height - 1, Height - 9);
    }

    /// <summary>
    /// 检查确认键
    /// </summary>
    /// <returns></returns>
    private bool CheckOKButton()
    {
        // Covers columns Width-10 to Width-2 and rows Height-7 to Height-3.
        return CheckTouch(Width - 10, Width - 2, Height - 3, Height - 7);
    }

    private bool CheckGoalsButton()
    {
        // Covers columns Width-17 to Width-11, so it touches no column of the OK area.
        return CheckTouch(Width - 17, Width - 11, Height - 3, Height - 7);
    }
    #endregion

    #region CHALLENGE

    /// <summary>
    /// Builds the goal sentence and, when showProgress is set and info is present, appends the
    /// current count against the target.
    /// </summary>
    private string GetGoalContent(ChallengeCondition condition, int num, bool showProgress, GomokuNote playerNote, GomokuAI.CombleInfo info)
    {
        string goal;
        string value;
        // Size 0 is used when no board exists; the progress values that divide by it are then
        // never computed, because info is null in that case.
        int size = stageNotes != null ? stageNotes.GetLength(0) : 0;

        switch (condition)
        {
            case ChallengeCondition.None:
            default:
                goal = IsChinese ? "无" : "None";
                value = string.Empty;
                break;
            case ChallengeCondition.Win:
                goal = IsChinese ? "获胜" : "Be the winner.";
                value = string.Empty;
                break;
            case ChallengeCondition.Occupy:
                goal = IsChinese ? "占据棋盘" + num + "%以上空间" : "Occupy " + num + "% room or more.";
                // Occupancy progress uses one decimal place; for example, 37 notes on 361 cells
                // show as 10.2%.
                value = info != null ? " #(" + ((info.NoteNum * 100f / (size * size)).ToString("00.0")) + "%)" : string.Empty;
                break;
            case ChallengeCondition.OccupyCorner:
                goal = IsChinese ? "占据" + num + "个角落" : "Occupy " + num + " coner.";
                // Reads the corner cells only when info is present, which means a board exists.
                value = info != null ? " #(" + GetCornerCount(playerNote) + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Comble3:
                goal = IsChinese ? "同时形成" + num + "个三连" : "Make " + num + " combo-3 at same time.";
                value = info != null ? " #(" + info.Comble3 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Comble4:
                goal = IsChinese ? "同时形成" + num + "个四连" : "Make " + num + " combo-4 at same time.";
                value = info != null ? " #(" + info.Comble4 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Live3:
                goal = IsChinese ? "同时形成" + num + "个活三" : "Make " + num + " live-3 at same time.";
                value = info != null ? " #(" + info.Live3 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Live4:
                goal = IsChinese ? "同时形成" + num + "个活四" : "Make " + num + " live-4 at same time.";
                value = info != null ? " #(" + info.Live4 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Dush3:
                goal = IsChinese ? "同时形成" + num + "个冲三" : "Make " + num + " dush-3 at same time.";
                value = info != null ? " #(" + info.Dush3 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Dush4:
                goal = IsChinese ? "同时形成" + num + "个冲四" : "Make " + num + " dush-4 at same time.";
                value = info != null ? " #(" + info.Dush4 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.LiveJump3:
                goal = IsChinese ? "同时形成" + num + "个跳三" : "Make " + num + " jump-3 at same time.";
                value = info != null ? " #(" + info.LiveJump3 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.LiveJump4:
                goal = IsChinese ? "同时形成" + num + "个跳四" : "Make " + num + " jump-4 at same time.";
                value = info != null ? " #(" + info.LiveJump4 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Live3_Live3:
                goal = IsChinese ? "同时形成" + num + "个双活三" : "Make " + num + " double live-3 at same time.";
                value = info != null ? " #(" + info.Live3_Live3 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Dush4_Live3:
                goal = IsChinese ? "同时形成" + num + "个冲四活三" : "Make " + num + " dush-4-live-3 at same time.";
                value = info != null ? " #(" + info.Dush4_Live3 + "/" + num + ")" : string.Empty;
                break;
            case ChallengeCondition.Dush4_Dush4:
                goal = IsChinese ? "同时形成" + num + "个双冲四" : "Make " + num + " double dush-4 at same time.";
                value = info != null ? " #(" + info.Dush4_Dush4 + " / " + num + ")" : string.Empty;
                break;
        }
        // Progress is omitted for completed goals, so they show only the sentence.
        return goal + (showProgress ? value : string.Empty);
    }

    /// <summary>
    /// Counts the player's notes on the four corner cells; the result is always between 0 and 4.
    /// </summary>
    private int GetCornerCount(GomokuNote playerNote)
    {
        int num = 0;
        int size = stageNotes.GetLength(0);
        num += stageNotes[0, 0] == playerNote ? 1 : 0;
        num += stageNotes[0, size - 1] == playerNote ? 1 : 0;
        num += stageNotes[size - 1, 0] == playerNote ? 1 : 0;
        num += stageNotes[size - 1, size - 1] == playerNote ? 1 : 0;
        return num;
    }
    #endregion
    #endregion
}
