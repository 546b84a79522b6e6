/*
 * Draws a character-cell terminal on a UI rectangle. Init builds a Width by Height grid of
 * foreground Images for glyph sprites and background Images for cell colors. The Log and LogBG
 * methods write at a clamped cursor that moves along a push direction after each cell, and strings
 * can carry inline commands after '#', '@', '(', '[' or '^' that change color, direction, position
 * or background, or play a beep. Update turns touches into callbacks, records the touched cell for
 * CheckTouch and tracks Escape. Awake builds the character maps Log needs, and Init must run
 * before any drawing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RenriRen.CMDFramework {
    [DisallowMultipleComponent]
    public class CMDLevel : MonoBehaviour {
        /// <summary>
        /// Signature of the four touch callbacks that Update raises, one per group of touch phases.
        /// </summary>
        public delegate void TouchHandler(Touch touch);


        /// <summary>
        /// Glyph sprites matched by index to the characters of the first m_CharLists entry; entries
        /// beyond the shorter of the two are ignored.
        /// </summary>
        [Header("Data"), SerializeField]
        Sprite[] m_Chars;
        /// <summary>
        /// Two sprites per character of the second list, left half then right half, so character i
        /// uses entries 2i and 2i+1.
        /// </summary>
        [SerializeField]
        Sprite[] m_WideChars;
        /// <summary>
        /// Same paired layout as the wide sprites, keyed by the third list.
        /// </summary>
        [SerializeField]
        Sprite[] m_SpecialChars;
        /// <summary>
        /// Needs at least three strings: ordinary, wide and special characters, read by the
        /// CharList properties.
        /// </summary>
        [TextArea, SerializeField]
        string[] m_CharLists;

        /// <summary>
        /// When false, Init widens the grid to match the screen aspect; m_FixedHeight does the same
        /// for rows.
        /// </summary>
        [Header("Setting"), SerializeField]
        bool m_FixedWidth = true;
        [SerializeField]
        bool m_FixedHeight = true;

        /// <summary>
        /// Index 0 is zero and indices 1 to 7 rise; pitches are taken as ratios to index 1, so
        /// index 1 plays at the base pitch times the multiplier.
        /// </summary>
        readonly float[] BEEP_PITCH_SCALES = { 0f, 261.63f, 293.66f, 329.63f, 349.23f, 392f, 440f, 493.88f };


        /// <summary>
        /// Grid size in cells, set by Init; x is Width and y is Height.
        /// </summary>
        Vector2Int stageSize = Vector2Int.zero;

        /// <summary>
        /// Cursor cell with y counted from the top row; drawing goes through FixedCursorY because
        /// image rows are stored bottom-up.
        /// </summary>
        Vector2Int cursorPosition = Vector2Int.zero;

        /// <summary>
        /// Last touched cell in the same top-down coordinates as the cursor; (-1, -1) means no
        /// touch since the last ClearTouch.
        /// </summary>
        Vector2Int lastPointer = Vector2Int.one * -1;

        /// <summary>
        /// Step added to the cursor after each written cell; changed by SetPushDirection.
        /// </summary>
        Vector2Int cursorPushDir = Vector2Int.right;

        /// <summary>
        /// Tint given to glyphs that LogChar writes.
        /// </summary>
        Color cursorColor = Color.white;

        /// <summary>
        /// Created on first use by the ForegroundContainer and BackgroundContainer properties.
        /// </summary>
        RectTransform foregroundContainer;
        RectTransform backgroundContainer;

        RectTransform rectTransform;
        Camera mainCamera;

        /// <summary>
        /// Indexed [x, row] with row 0 at the bottom; allocated by Init.
        /// </summary>
        Image[,] foregroundImages;
        Image[,] backgroundImages;

        Dictionary<char, Sprite> charMap;
        Dictionary<char, Sprite2> wideCharMap;
        Dictionary<char, Sprite2> specialCharMap;

        TouchHandler onTouchBegin;
        TouchHandler onTouch;
        TouchHandler onTouchMove;
        TouchHandler onTouchEnd;

        /// <summary>
        /// SetBeepVolume stores 0.1 * v * v here and PlayAudio divides by 10, so the default 10
        /// gives a plugin volume of 1.
        /// </summary>
        float beepVolume = 10;

        bool isChinese;
        /// <summary>
        /// True from the frame Escape is pressed until it is released or ClearTouch runs.
        /// </summary>
        bool escDown;


        public int CursorX {
            get { return cursorPosition.x; }
            // Clamping means writing past the edge keeps overwriting the last column instead of
            // wrapping.
            private set { cursorPosition.x = Mathf.Clamp(value, 0, Width - 1); }
        }
        public int CursorY {
            get { return cursorPosition.y; }
            private set { cursorPosition.y = Mathf.Clamp(value, 0, Height - 1); }
        }
        /// <summary>
        /// Becomes true when a touch begins and stays true after the finger lifts, until
        /// ClearTouch.
        /// </summary>
        public bool Touched {
            get { return lastPointer.x >= 0; }
        }
        public int Width {
            get { return stageSize.x; }
            private set { stageSize.x = value; }
        }
        public int Height {
            get { return stageSize.y; }
            private set { stageSize.y = value; }
        }
        public bool IsChinese {
            get { return isChinese; }
            private set { isChinese = value; }
        }
        public int PointerX {
            get { return lastPointer.x; }
        }
        public int PointerY {
            get { return lastPointer.y; }
        }
        public bool EscDown {
            get { return escDown; }
        }
        public TouchHandler OnTouchBegin {
            get { return onTouchBegin; }
            set { onTouchBegin = value; }
        }
        public TouchHandler OnTouch {
            get { return onTouch; }
            set { onTouch = value; }
        }
        public TouchHandler OnTouchMove {
            get { return onTouchMove; }
            set { onTouchMove = value; }
        }
        public TouchHandler OnTouchEnd {
            get { return onTouchEnd; }
            set { onTouchEnd = value; }
        }



        RectTransform RectTransform {
            // Cached on first use.
            get { return rectTransform ?? (rectTransform = (RectTransform)transform); }
        }
        Camera MainCamera {
            get { return mainCamera ?? (mainCamera = Camera.main); }
        }

        /// <summary>
        /// Turns the top-down CursorY into the bottom-up image row; with Height 10, CursorY 0 maps
        /// to row 9.
        /// </summary>
        int FixedCursorY {
            get { return Height - CursorY - 1; }
        }

        string CharList {
            get { return m_CharLists[0]; }
        }
        string WideCharList {
            get { return m_CharLists[1]; }
        }
        string SpecialCharList {
            get { return m_CharLists[2]; }
        }

        RectTransform ForegroundContainer {
            // Foreground takes sibling index 1 and background 0, so once both exist glyphs render
            // above background colors.
            get { return foregroundContainer ?? (foregroundContainer = CreateContainer("Foreground", 1)); }
        }
        RectTransform BackgroundContainer {
            get { return backgroundContainer ?? (backgroundContainer = CreateContainer("Background", 0)); }
        }



        /// <summary>
        /// Turning off multi-touch and mouse simulation leaves at most one real touch to drive the
        /// pointer; the maps built here are needed before any LogChar.
        /// </summary>
        protected virtual void Awake() {
            Input.multiTouchEnabled = false;
            Input.simulateMouseWithTouches = false;

            InitLanguage();
            InitCharMap();
        }

        /// <summary>
        /// Only Began updates lastPointer, so moving a finger does not change the recorded cell.
        /// </summary>
        protected virtual void Update() {
            if (Input.touchCount > 0) {
                for (int i = 0; i < Input.touchCount; i++) {
                    Touch touch = Input.GetTouch(i);

                    switch (touch.phase) {
                        case TouchPhase.Began:
                            if (onTouchBegin != null) { onTouchBegin(touch); }//执行开始被触摸
                            LogPointer(touch.position);
                            break;

                        case TouchPhase.Canceled:
                        case TouchPhase.Ended:
                            if (onTouchEnd != null) { onTouchEnd(touch); }//执行结束被触摸
                            break;

                        case TouchPhase.Moved:
                            if (onTouchMove != null) { onTouchMove(touch); }//执行持续被触摸
                            break;

                        case TouchPhase.Stationary:
                            if (onTouch != null) { onTouch(touch); }
                            break;
                    }

                }
            }
            // Set on the press frame and cleared only once the key is up, so it stays true while
            // Escape is held.
            if (Input.GetKeyDown(KeyCode.Escape)) {
                escDown = true;
            }
            if (!Input.GetKey(KeyCode.Escape)) {
                escDown = false;
            }
        }

        public void Init(int width, int height) {
            Expend.ClearChildrenImmediately(ForegroundContainer);
            Expend.ClearChildrenImmediately(BackgroundContainer);

            // Cells are twice as tall as wide. Example: height 20 on a 1920x1080 screen gives
            // 20*1920*2/1080 = 71 in integer math, so Width is at least 71.
            Width = m_FixedWidth ? width : Mathf.Max(width, height * Screen.width * 2 / Screen.height);
            Height = m_FixedHeight ? height : Mathf.Max(height, width * Screen.height / Screen.width / 2);

            AspectRatioFitter arf = GetComponent<AspectRatioFitter>();
            // Height * 2 matches the 1:2 cell shape.
            if (arf) { arf.aspectRatio = (float)Width / (Height * 2); }

            foregroundImages = new Image[Width, Height];
            backgroundImages = new Image[Width, Height];

            for (int x = 0; x < Width; x++) {
                for (int y = 0; y < Height; y++) {
                    // Both images are named x_y; placement comes from anchors, not from order or
                    // name.
                    foregroundImages[x, y] = new GameObject(x + "_" + y, typeof(Image)).GetComponent<Image>();
                    backgroundImages[x, y] = new GameObject(x + "_" + y, typeof(Image)).GetComponent<Image>();


                    SetupCharImage(foregroundImages[x, y], x, y, ForegroundContainer);
                    SetupCharImage(backgroundImages[x, y], x, y, BackgroundContainer);
                }
            }
            // Cursor returns to the top-left cell.
            CursorX = 0;
            CursorY = 0;
        }

        /// <summary>
        /// Plain characters go to LogChar and command characters to LogAlt, which returns the index
        /// of the last character it used so the loop resumes after it. A command character equal to
        /// ignore is skipped together with the character after it, and a command character at the
        /// end of the string is dropped.
        /// </summary>
        public void Log(string s, char ignore = '\0') {
            for (int i = 0; i < s.Length; i++) {
                if (IsAltChar(s[i])) {
                    i = LogAlt(s, i, ignore);
                } else {
                    LogChar(s[i]);
                }
            }
        }

        public void Log(int x, int y, string s) {
            CursorX = x;
            CursorY = y;
            Log(s);
        }

        public void LogChar(int x, int y, char c) {
            SetCursor(x, y);
            LogChar(c);
        }

        /// <summary>
        /// Space clears the cell and steps once. Narrow glyphs fill one cell. Wide and special
        /// glyphs fill the cursor cell and the cell to its right, whatever the push direction, then
        /// move two cells along x but one step along y; at the right edge Mathf.Min makes the
        /// second half overwrite the same last column. Characters found in no map are dropped and
        /// the cursor stays put.
        /// </summary>
        public void LogChar(char c) {
            if (c == ' ') {
                foregroundImages[CursorX, FixedCursorY].sprite = null;
                foregroundImages[CursorX, FixedCursorY].color = Color.clear;

                CursorX += cursorPushDir.x;
                CursorY += cursorPushDir.y;
            } else if (charMap.ContainsKey(c)) {
                foregroundImages[CursorX, FixedCursorY].sprite = charMap[c];
                foregroundImages[CursorX, FixedCursorY].color = cursorColor;

                CursorX += cursorPushDir.x;
                CursorY += cursorPushDir.y;
            } else if (wideCharMap.ContainsKey(c)) {
                foregroundImages[CursorX, FixedCursorY].sprite = wideCharMap[c].A;
                foregroundImages[CursorX, FixedCursorY].color = wideCharMap[c].A ? cursorColor : Color.clear;
                foregroundImages[Mathf.Min(CursorX + 1, Width - 1), FixedCursorY].sprite = wideCharMap[c].B;
                foregroundImages[Mathf.Min(CursorX + 1, Width - 1), FixedCursorY].color = wideCharMap[c].B ? cursorColor : Color.clear;

                CursorX += cursorPushDir.x * 2;
                CursorY += cursorPushDir.y;
            } else if (specialCharMap.ContainsKey(c)) {
                foregroundImages[CursorX, FixedCursorY].sprite = specialCharMap[c].A;
                foregroundImages[CursorX, FixedCursorY].color = specialCharMap[c].A ? cursorColor : Color.clear;
                foregroundImages[Mathf.Min(CursorX + 1, Width - 1), FixedCursorY].sprite = specialCharMap[c].B;
                foregroundImages[Mathf.Min(CursorX + 1, Width - 1), FixedCursorY].color = specialCharMap[c].B ? cursorColor : Color.clear;

                CursorX += cursorPushDir.x * 2;
                CursorY += cursorPushDir.y;
            }
        }

        /// <summary>
        /// Coroutine that alternates s1 in color1 and s2 in color2 at one position, count full
        /// cycles over duration seconds. For count 3 and duration 1.2 it draws six times, 0.2 s
        /// apart, and ends on s2, leaving cursorColor at color2.
        /// </summary>
        public IEnumerator LogBlink(int x, int y, string s1, string s2, Color color1, Color color2, float duration, int count) {
            count *= 2;
            for (int i = 0; i < count; i++) {
                SetCursor(x, y);
                SetCursorColor(i % 2 == 0 ? color1 : color2);
                Log(i % 2 == 0 ? s1 : s2);
                yield return new WaitForSeconds(duration / count);
            }
        }

        /// <summary>
        /// Same timing as LogBlink, painting bgCount1 cells of bgColor1 and bgCount2 cells of
        /// bgColor2 in turn.
        /// </summary>
        public IEnumerator LogBGBlink(int x, int y, int bgCount1, int bgCount2, Color bgColor1, Color bgColor2, float duration, int count) {
            count *= 2;
            for (int i = 0; i < count; i++) {
                SetCursor(x, y);
                LogBG(i % 2 == 0 ? bgColor1 : bgColor2, i % 2 == 0 ? bgCount1 : bgCount2);
                yield return new WaitForSeconds(duration / count);
            }
        }

        public void LogBG(int x, int y, char c, int count = 1) {
            CursorX = x;
            CursorY = y;
            LogBG(c, count);
        }

        public void LogBG(int x, int y, Color c, int count = 1) {
            CursorX = x;
            CursorY = y;
            LogBG(c, count);
        }

        public void LogBG(char c, int count = 1) {
            LogBG(CharToColor(c), count);
        }

        /// <summary>
        /// Recolors count cells along the push direction; at the edge the cursor clamps, so any
        /// extra cells repaint the last one.
        /// </summary>
        public void LogBG(Color color, int count = 1) {
            for (int i = 0; i < count; i++) {
                backgroundImages[CursorX, FixedCursorY].color = color;
                CursorX += cursorPushDir.x;
                CursorY += cursorPushDir.y;
            }
        }

        public void LogBG(int x, int y, string s) {
            CursorX = x;
            CursorY = y;
            LogBG(s);
        }

        /// <summary>
        /// 使用字符串表示的背景颜色逻辑
        /// 普通字符表示单格背景颜色, 单格背景色请参照SetCursorColor(char)方法
        /// (数字)表示之后的第一个非括号字符的背景颜色重复次数
        /// </summary>
        public void LogBG(string s) {
            // Example: "(3)R-" paints three red cells then one clear cell. A '(' with no later ')'
            // or followed directly by ')' is skipped alone and the following characters are read
            // as colors; non-numeric text inside the parentheses sets repeat to 0, so the next
            // color paints nothing.
            int repeat = 1;
            for (int i = 0; i < s.Length; i++) {
                if (s[i] == '(') {
                    int r = s.IndexOf(')', i + 1);
                    if (r - 1 > i) {
                        int.TryParse(s.Substring(i + 1, r - 1 - i), out repeat);
                        i = r;
                    }
                } else {
                    LogBG(s[i], repeat);
                    repeat = 1;
                }
            }
        }

        public void SetCursor(int x, int y) {
            CursorX = x;
            CursorY = y;
        }

        public void MoveCursor(int deltaX, int deltaY) {
            CursorX += deltaX;
            CursorY += deltaY;
        }

        public void SetCursorColor(char c) {
            SetCursorColor(CharToColor(c));
        }

        public void SetCursorColor(Color c) {
            cursorColor = c;
        }

        /// <summary>
        /// Any character other than L, U or D, including the default space, selects right. Up is -1
        /// because rows count from the top.
        /// </summary>
        public void SetPushDirection(char c = ' ') {
            switch (c) {
                case 'L':
                case 'l':
                    cursorPushDir.x = -1;
                    cursorPushDir.y = 0;
                    break;
                case 'R':
                case 'r':
                default:
                    cursorPushDir.x = 1;
                    cursorPushDir.y = 0;
                    break;
                case 'U':
                case 'u':
                    cursorPushDir.x = 0;
                    cursorPushDir.y = -1;
                    break;
                case 'D':
                case 'd':
                    cursorPushDir.x = 0;
                    cursorPushDir.y = 1;
                    break;
            }
        }

        public void Beep(int i, float multiplier = 0.5f) {
            // The note is clamped to 1..7, so 0 never gives silence here; the default multiplier
            // halves the ratio, for example note 6 gives 440/261.63*0.5, about 0.84.
            PlayAudio(BEEP_PITCH_SCALES[Mathf.Clamp(i, 1, BEEP_PITCH_SCALES.Length - 1)] / BEEP_PITCH_SCALES[1] * multiplier);
        }

        /// <summary>
        /// Squares the setting: 10 gives 10, a plugin volume of 1; 5 gives 2.5, a plugin volume of
        /// 0.25.
        /// </summary>
        public void SetBeepVolume(int volume) {
            beepVolume = 0.1f * volume * volume;
        }

        public void Clear() {
            // Width and Height clamp to the last index, so every cell is cleared.
            Clear(0, Width, 0, Height);
        }

        /// <summary>
        /// Bounds are inclusive, in top-down rows, and clamped into the grid; glyph, tint and
        /// background are cleared and the cursor stays where it is.
        /// </summary>
        public void Clear(int l, int r, int u, int d) {
            l = Mathf.Clamp(l, 0, Width - 1);
            r = Mathf.Clamp(r, 0, Width - 1);
            u = Mathf.Clamp(u, 0, Height - 1);
            d = Mathf.Clamp(d, 0, Height - 1);
            for (int x = l; x <= r; x++) {
                for (int y = u; y <= d; y++) {
                    foregroundImages[x, Height - y - 1].sprite = null;
                    foregroundImages[x, Height - y - 1].color = Color.clear;
                    backgroundImages[x, Height - y - 1].color = Color.clear;
                }
            }
        }

        /// <summary>
        /// Touched and EscDown stay false until a new touch begins or Escape is pressed again, even
        /// if the key is still held.
        /// </summary>
        public void ClearTouch() {
            lastPointer = Vector2Int.one * -1;
            escDown = false;
        }

        /// <summary>
        /// Argument order is l, r, d, u, unlike Clear; since rows count from the top, u is the
        /// smaller row. CheckTouch(0, 4, 2, 1) is true for a touch in columns 0 to 4 of rows 1 to
        /// 2.
        /// </summary>
        public bool CheckTouch(int l, int r, int d, int u) {
            return Touched && PointerX >= l && PointerX <= r && PointerY >= u && PointerY <= d;
        }

        public void SetCameraBGColor(char c) {
            SetCameraBGColor(CharToColor(c));
        }
        public void SetCameraBGColor(Color c) {
            MainCamera.backgroundColor = c;
        }


        void InitLanguage() {
            IsChinese = Application.systemLanguage == SystemLanguage.Chinese ||
                        Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                        Application.systemLanguage == SystemLanguage.ChineseTraditional;
        }

        /// <summary>
        /// Each loop stops at the end of the shorter of the character list and its sprites;
        /// Dictionary.Add throws if a list repeats a character.
        /// </summary>
        void InitCharMap() {
            charMap = new Dictionary<char, Sprite>();
            for (int i = 0; i < CharList.Length && i < m_Chars.Length; i++) {
                charMap.Add(CharList[i], m_Chars[i]);
            }
            wideCharMap = new Dictionary<char, Sprite2>();
            for (int i = 0; i < WideCharList.Length && i * 2 + 1 < m_WideChars.Length; i++) {
                wideCharMap.Add(WideCharList[i], new Sprite2 { A = m_WideChars[i * 2], B = m_WideChars[i * 2 + 1] });
            }
            specialCharMap = new Dictionary<char, Sprite2>();
            for (int i = 0; i < SpecialCharList.Length && i * 2 + 1 < m_SpecialChars.Length; i++) {
                specialCharMap.Add(SpecialCharList[i], new Sprite2 { A = m_SpecialChars[i * 2], B = m_SpecialChars[i * 2 + 1] });
            }
        }

        /// <summary>
        /// Handles one command starting at index and returns the index of the last character it
        /// used: the next character for '#', '@' and '^', or where the bracket parser stopped for
        /// '(' and '['. '#' followed by a color letter sets the glyph tint, and followed by another
        /// command character writes that character, so "##" prints '#'.
        /// </summary>
        int LogAlt(string s, int index, char ignore = '\0') {
            int next = index + 1;
            if (next < s.Length && s[index] != ignore) {
                switch (s[index]) {
                    case '#':
                        if (!IsAltChar(s[next])) {
                            cursorColor = CharToColor(s[next]);
                        } else {
                            LogChar(s[next]);
                        }
                        break;

                    case '@':
                        SetPushDirection(s[next]);
                        break;

                    case '(':
                        next = SetMoveCursor(s, next);
                        break;

                    case '[':
                        next = LogBGSmart(s, next);
                        break;

                    case '^':
                        BeepChar(s[next]);
                        break;
                }
            }
            return next;
        }

        /// <summary>
        /// Passes the text between '[' and the next ']' to LogBG(string) and returns the ']' index,
        /// so "[(3)R]" paints three red cells. With no ']' the character after '[' is used up and
        /// nothing is painted.
        /// </summary>
        int LogBGSmart(string s, int index) {
            int r = s.IndexOf(']', index);
            if (r >= 0) {
                s = s.Substring(index, r - index);
                LogBG(s);
                return r;
            } else {
                return index;
            }

        }

        /// <summary>
        /// Parses "(x,y)" as an absolute move and "(x.y)" as a relative one, so "(2.-1)" moves two
        /// right and one row up. An empty or non-numeric part leaves that axis unchanged; when y
        /// parses, the ')' index is returned so text resumes after it.
        /// </summary>
        int SetMoveCursor(string s, int index) {
            bool delta = false;
            for (int i = index; i < s.Length; i++) {
                if (s[i] == ',' || s[i] == '.') {
                    delta = s[i] == '.';
                    if (int.TryParse(s.Substring(index, i - index), out int x)) {
                        CursorX = delta ? CursorX + x : x;
                    }
                    index = i + 1;
                } else if (s[i] == ')') {
                    if (int.TryParse(s.Substring(index, i - index), out int y)) {
                        CursorY = delta ? CursorY + y : y;
                        index = i;
                    }
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Anchors the image to its cell fraction of the parent, column x and row y from the
        /// bottom, with zero offsets so it stretches with the parent; cells are not raycast
        /// targets.
        /// </summary>
        void SetupCharImage(Image img, int x, int y, RectTransform parent) {
            img.rectTransform.SetParent(parent);
            img.rectTransform.localScale = Vector3.one;
            img.rectTransform.anchorMin = new Vector2((float)x / Width, (float)y / Height);
            img.rectTransform.anchorMax = new Vector2((float)(x + 1) / Width, (float)(y + 1) / Height);
            img.rectTransform.offsetMin = Vector2.zero;
            img.rectTransform.offsetMax = Vector2.zero;
            img.rectTransform.anchoredPosition3D = Vector3.zero;
            img.raycastTarget = false;
            img.sprite = null;
            img.color = Color.clear;
        }

        /// <summary>
        /// Full-stretch child of this object; later siblings draw on top.
        /// </summary>
        RectTransform CreateContainer(string name, int index) {
            RectTransform r = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            r.SetParent(transform);
            r.localScale = Vector3.one;
            r.anchorMin = Vector2.zero;
            r.anchorMax = Vector2.one;
            r.offsetMin = Vector2.zero;
            r.offsetMax = Vector2.zero;
            r.anchoredPosition3D = Vector3.zero;
            r.SetSiblingIndex(index);
            return r;
        }

        /// <summary>
        /// '0' to '8' give grays rising by about a ninth, '9' and 'w' give white, and upper-case
        /// letters give full hues. Each lower-case letter lies halfway to the next hue in R, Y, G,
        /// C, B, P order, so 'r' is orange. '-' and any other character give transparent.
        /// </summary>
        Color CharToColor(char c) {
            switch (c) {
                case '-':
                default: return Color.clear;
                case '0': return new Color(0f, 0f, 0f, 1f);
                case '1': return new Color(0.111f, 0.111f, 0.111f, 1f);
                case '2': return new Color(0.222f, 0.222f, 0.222f, 1f);
                case '3': return new Color(0.333f, 0.333f, 0.333f, 1f);
                case '4': return new Color(0.444f, 0.444f, 0.444f, 1f);
                case '5': return new Color(0.555f, 0.555f, 0.555f, 1f);
                case '6': return new Color(0.666f, 0.666f, 0.666f, 1f);
                case '7': return new Color(0.777f, 0.777f, 0.777f, 1f);
                case '8': return new Color(0.888f, 0.888f, 0.888f, 1f);
                case '9':
                case 'w': return new Color(1f, 1f, 1f, 1f);
                case 'R': return new Color(1f, 0f, 0f, 1f);
                case 'r': return new Color(1f, 0.5f, 0f, 1f);
                case 'Y': return new Color(1f, 1f, 0f, 1f);
                case 'y': return new Color(0.5f, 1f, 0f, 1f);
                case 'G': return new Color(0f, 1f, 0f, 1f);
                case 'g': return new Color(0f, 1f, 0.5f, 1f);
                case 'C': return new Color(0f, 1f, 1f, 1f);
                case 'c': return new Color(0f, 0.5f, 1f, 1f);
                case 'B': return new Color(0f, 0f, 1f, 1f);
                case 'b': return new Color(0.5f, 0f, 1f, 1f);
                case 'P': return new Color(1f, 0f, 1f, 1f);
                case 'p': return new Color(1f, 0f, 0.5f, 1f);
            }
        }

        bool IsAltChar(char c) {
            return c == '#' || c == '(' || c == '[' || c == '^' || c == '@';
        }

        /// <summary>
        /// The local point is shifted so (0,0) is the bottom-left corner, scaled into cells and
        /// flipped to top-down rows. With Height 10, a point 25% up the rect gives row (int)(10 *
        /// 0.75) = 7.
        /// </summary>
        void LogPointer(Vector2 pos) {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTransform, pos, MainCamera, out Vector2 outPos);
            outPos.x += RectTransform.rect.width * RectTransform.pivot.x;
            outPos.y += RectTransform.rect.height * RectTransform.pivot.y;
            lastPointer.x = (int)(outPos.x * Width / RectTransform.rect.width);
            lastPointer.y = (int)(Height * (1 - outPos.y / RectTransform.rect.height));
        }

        /// <summary>
        /// Only digits beep. '1' gives pitch 0.5 and '0' gives 0, and with eight entries '8' and
        /// '9' wrap to indices 0 and 1.
        /// </summary>
        void BeepChar(char c) {
            if (char.IsDigit(c)) {
                PlayAudio(BEEP_PITCH_SCALES[(c - '0') % BEEP_PITCH_SCALES.Length] / BEEP_PITCH_SCALES[1] / 2);
            }
        }

        /// <summary>
        /// Goes through CMDAudio.Main, so a CMDAudio must have run Awake first.
        /// </summary>
        void PlayAudio(float pitch) {
            CMDAudio.Main.PlaySound(pitch, beepVolume / 10);
        }
        void StopAudio() {
            CMDAudio.Main.StopSound();
        }


        /// <summary>
        /// Left (A) and right (B) halves of a two-cell glyph; LogChar draws a null half as a
        /// transparent cell.
        /// </summary>
        class Sprite2 {
            public Sprite A;
            public Sprite B;
        }

    }
}
