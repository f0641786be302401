/*
 * Runs a 9×9 ball game: the player selects a ball and moves it along the shortest open path to an
 * empty cell, any line of five or more matching balls through the landing cell is removed for
 * points, and otherwise the queued next balls drop onto random empty cells. A board position is
 * the index x + y*9, which is shared by the position buttons, the _balls dictionary and the
 * _ballChars digit string. Each board change rewrites that string in PlayerPrefs, so the board is
 * restored on the next launch. A move runs from ClickPos through ClickTarget and FindPath to
 * Ball.SetMove. The public CheckEliminate commits the move and must run after the move ends, while
 * _chooseIndex and _chooseTarget still hold the move's origin and destination.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class MainControllor : MonoBehaviour
{
    public BGM BGMScript;
    public Transform PosTFM;
    public Transform BallsTFM;
    public Text HeighScoreName;
    public Text HeighScore;
    public Text ScoreName;
    public Text Score;
    public Toggle SignleClick;
    public Toggle DoubleClick;
    public Button NewGame;
    public Button SetGame;
    public Button QuitGame;
    public Ball[] NextBall;
    public GameObject Mask;
    public GameObject NewGameObj;
    public GameObject SetGameObj;
    public InputField NameInput;
    public Toggle EasyLevel;
    public Toggle NomalLevel;
    public Toggle HardLevel;
    public Button StartBtn;
    public Button CancelBtn;
    public Toggle BGM;
    public Toggle BGS;
    public Toggle SlowSpeed;
    public Toggle NomalSpeed;
    public Toggle FastSpeed;
    public Button CloseBtn;
    public GameObject BallPrefab;
    /// <summary>
    /// Maps each occupied position (0..80) to its Ball; empty cells have no key, which is how
    /// GetBallIndexByPosIndex tells them apart.
    /// </summary>
    Dictionary<int, Ball> _balls = new Dictionary<int, Ball>();
    /// <summary>
    /// Holds the 81 cell buttons in board order; their local positions are both where balls are
    /// spawned and the path points a ball moves through.
    /// </summary>
    ClickButton[] _posBtns;
    public Vector2 EliminateSpeed { get; private set; } = new Vector2(5, 5);
    /// <summary>
    /// Set only through SetSpeed: 20 for speed level 0 and 50 for levels 1 and 2.
    /// </summary>
    public float MoveSpeed { get; private set; }
    public Sprite[] BallSprite;
    /// <summary>
    /// Key of the saved board, an 81-character string with one digit per cell, where '0' is empty
    /// and any other digit is that cell's ball index.
    /// </summary>
    const string BALLS = "BallsPos";
    const string HEIGHSCORENAME = "HeighScoreName";
    const string HEIGHSCORE = "HeighScore";
    const string SCORENAME = "ScoreName";
    const string SCORE = "Score";
    const string DOUBLECLICK = "DoubleClickr";
    const string LEVEL = "Level";
    const string FIRSTGAME = "FirstGame";
    const string BGMKEY = "BGMKey";
    const string BGSKEY = "BGSKey";
    public const string MOVESPEED = "MoveSpeed";
    /// <summary>
    /// Key of the queued balls, saved as up to four digits, where '0' marks an unused slot.
    /// </summary>
    const string NEXTBALLS = "NextBalls";
    /// <summary>
    /// Position of the selected ball, or -1 when none is selected.
    /// </summary>
    private int _chooseIndex = -1;
    /// <summary>
    /// Empty cell chosen as the destination, or -1; in double-click mode it stays set between the
    /// marking click and the confirming click.
    /// </summary>
    private int _chooseTarget = -1;
    /// <summary>
    /// Live copy of the saved board string; every change to _balls is mirrored here before it is
    /// written to PlayerPrefs.
    /// </summary>
    char[] _ballChars;
    /// <summary>
    /// Ball indices for the four preview slots; 0 means the slot is unused and NextBallsToBoard
    /// skips it.
    /// </summary>
    int[] _nextBalls;
    char[] _nextBallChars;
    /// <summary>
    /// Route of the last successful FindPath as button local positions, excluding the start cell
    /// and ending at the target.
    /// </summary>
    List<Vector2> _path;
    /// <summary>
    /// Cells already reached by the current search, so each cell is entered by one route only.
    /// </summary>
    List<int> _allPath;

    /// <summary>
    /// InitPosBtn must run before InitBalls, because GenerateBall reads _posBtns to place every
    /// restored ball.
    /// </summary>
    private void Awake()
    {
        InitUI();
        InitPosBtn();
        StartCoroutine(nameof(InitBalls));
    }

    void InitUI()
    {
        // PlayerPrefs returns an empty string or 0 for keys never written, so a first launch shows
        // blank names and a zero score.
        HeighScoreName.text = PlayerPrefs.GetString(HEIGHSCORENAME);
        HeighScore.text = $"{PlayerPrefs.GetInt(HEIGHSCORE)}";
        ScoreName.text = PlayerPrefs.GetString(SCORENAME);
        Score.text = $"{ PlayerPrefs.GetInt(SCORE)}";
        //是否雙點擊
        if (PlayerPrefs.GetInt(DOUBLECLICK) == 1)
        {
            DoubleClick.isOn = true;
            SignleClick.isOn = false;
        }
        // Listeners are attached after the stored state is applied, so restoring the toggles does
        // not write the values back.
        DoubleClick.onValueChanged.AddListener(SetDoubleClick);
        NewGame.onClick.AddListener(ShowNewGame);
        SetGame.onClick.AddListener(ShowSetGame);
        QuitGame.onClick.AddListener(QuitGames);

        // Both branches leave a non-empty stored name: a missing or empty name becomes "Player".
        if (PlayerPrefs.GetString(SCORENAME) == null)
        {
            //首次遊戲設定
            PlayerPrefs.SetString(SCORENAME, "Player");
        }
        else
        {
            if (PlayerPrefs.GetString(SCORENAME).Length == 0)
                PlayerPrefs.SetString(SCORENAME, "Player");
        }
        // The field is filled before its listener is added, so this assignment does not pass
        // through SetPlayerName.
        NameInput.text = PlayerPrefs.GetString(SCORENAME);
        NameInput.onValueChanged.AddListener(SetPlayerName);

        //難度設定
        switch (PlayerPrefs.GetInt(LEVEL))
        {
            case 1:
                NomalLevel.isOn = true;
                break;
            case 2:
                HardLevel.isOn = true;
                break;
            default:
                EasyLevel.isOn = true;
                break;
        }
        EasyLevel.onValueChanged.AddListener((val) => SetLevel(val, 0));
        NomalLevel.onValueChanged.AddListener((val) => SetLevel(val, 1));
        HardLevel.onValueChanged.AddListener((val) => SetLevel(val, 2));
        StartBtn.onClick.AddListener(StartNewGame);

        CancelBtn.onClick.AddListener(CancelNewGame);

        // The audio toggles' scene state is written only when they are on; a toggle that is off
        // leaves the stored value unchanged.
        if (BGM.isOn)
            PlayerPrefs.SetInt(BGMKEY, 1);
        if (BGS.isOn)
            PlayerPrefs.SetInt(BGSKEY, 1);
        BGM.onValueChanged.AddListener(SetBGM);
        BGS.onValueChanged.AddListener(SetBGS);

        // SetSpeed is called directly here because its listeners are not attached yet, and this
        // call gives MoveSpeed its first value.
        switch (PlayerPrefs.GetInt(MOVESPEED))
        {
            case 1:
                NomalSpeed.isOn = true;
                SetSpeed(true, 1);
                break;
            case 2:
                FastSpeed.isOn = true;
                SetSpeed(true, 2);
                break;
            default:
                SlowSpeed.isOn = true;
                SetSpeed(true, 0);
                break;
        }
        SlowSpeed.onValueChanged.AddListener((val) => SetSpeed(val, 0));
        NomalSpeed.onValueChanged.AddListener((val) => SetSpeed(val, 1));
        FastSpeed.onValueChanged.AddListener((val) => SetSpeed(val, 2));
        CloseBtn.onClick.AddListener(CloseSetGame);
    }

    /// <summary>
    /// 初始化點位按鈕
    /// </summary>
    private void InitPosBtn()
    {
        // 81 cells for a 9×9 board; PosTFM must have at least 81 children, ordered so that child i
        // is cell i.
        _posBtns = new ClickButton[81];
        for (int i = 0; i < _posBtns.Length; i++)
        {
            _posBtns[i] = PosTFM.GetChild(i).GetComponent<ClickButton>();
        }
    }

    /// <summary>
    /// 初始化球
    /// </summary>
    IEnumerator InitBalls()
    {
        // Runs a tenth of a second after Awake rather than inside it.
        yield return new WaitForSeconds(0.1f);
        //將有紀錄的球放置在面板上
        string ballString = PlayerPrefs.GetString(BALLS);
        ballString = ballString is null ? "" : ballString;
        //放置球檢查
        if (ballString == "")
        {
            ShowNewGame();
            StopAllCoroutines();
            yield break;
        }
        // Each character is one cell: in "0030…", index 2 holds ball 3 at x=2, y=0.
        _ballChars = ballString.ToCharArray();
        _balls = new Dictionary<int, Ball>();
        int ball;
        for (int i = 0; i < _ballChars.Length; i++)
        {
            if (!_ballChars[i].Equals('0'))
            {
                // The character is parsed as a single digit, so a non-digit in the saved string
                // makes Int32.Parse throw.
                ball = Int32.Parse(_ballChars[i].ToString());
                if (ball > 0)
                    GenerateBall(i, ball);
            }
        }

        //將紀錄的下次的球放到面板上
        string nextBallString = PlayerPrefs.GetString(NEXTBALLS);
        _nextBallChars = nextBallString.ToCharArray();
        // Sized to the four preview slots. If NEXTBALLS is missing, the loop does not run, every
        // entry stays 0, and the preview objects are left as they are.
        _nextBalls = new int[4];
        for (int i = 0; i < _nextBallChars.Length; i++)
        {
            _nextBalls[i] = Int32.Parse(_nextBallChars[i].ToString());
            if (_nextBalls[i] == 0)
                NextBall[i].gameObject.SetActive(false);
            else
                NextBall[i].SetPrefab(_nextBalls[i], this);
        }
        // Ends this coroutine and any other coroutine running on this component.
        StopAllCoroutines();
        yield return 0;
    }

    /// <summary>
    /// 決定下面的乒乓球是幾個顏色
    /// 簡單模式3個顏色
    /// 困難模式4個顏色
    /// 產生xxxx,剛好會安放4個球
    /// </summary>
    private void GenerateNextBalls()
    {
        // Fresh arrays on each call, so the preview never carries entries over from the previous
        // queue.
        _nextBalls = new int[4];
        _nextBallChars = new char[4];
        int ball;
        System.Random random = new System.Random();
        int level = PlayerPrefs.GetInt(LEVEL);
        // Slots 0 to 2 always receive a nonzero ball at every level.
        for (int i = 0; i < 3; i++)
        {
            if (level == 0)
            {
                //簡單模式不生成紫色球
                ball = random.Next(0, 6) + 1;
                if (ball == 6)
                    ball = 8;
            }
            else
            {
                //排除0(空球)
                ball = random.Next(0, 8) + 1;
            }
            _nextBalls[i] = ball;
            // Adding 48 turns 0..9 into its ASCII digit, e.g. 5 becomes '5', which is the form
            // InitBalls parses back.
            _nextBallChars[i] = (char)(ball + 48);
            NextBall[i].SetPrefab(ball, this);
        }

        // Only hard mode fills the fourth slot, and its range of 1..7 means ball 8 never appears
        // there.
        if (level == 2)//困難模式
        {
            ball = random.Next(0, 7) + 1;
            _nextBalls[3] = ball;
            _nextBallChars[3] = (char)(ball + 48);
            NextBall[3].gameObject.SetActive(true);
            NextBall[3].SetPrefab(ball, this);
        }
        else
        {
            _nextBalls[3] = 0;
            _nextBallChars[3] = '0';
            NextBall[3].gameObject.SetActive(false);
        }

        // Saved at once, so a restart shows the same queue.
        PlayerPrefs.SetString(NEXTBALLS, new string(_nextBallChars));
    }

    /// <summary>
    /// 從預備球中安放乒乓球到面板
    /// </summary>
    private void NextBallsToBoard()
    {
        List<int> emptyIndex = new List<int>(); // 空格
        for (int index = 0; index < _posBtns.Length; index++)
        {
            // 0 means no ball, so this collects every free cell.
            if (GetBallIndexByPosIndex(index) == 0)
                emptyIndex.Add(index);
        }
        List<int> positions = new List<int>();
        System.Random random = new System.Random();
        int tmpIndex;
        for (int index = 0; index < _nextBalls.Length; index++)
        {
            if (_nextBalls[index] != 0)
            {
                // When the board is full, the remaining queued balls are dropped.
                if (emptyIndex.Count <= 0)
                    break;
                // The chosen cell is removed from emptyIndex below, so two queued balls never land
                // on the same cell.
                tmpIndex = random.Next(0, emptyIndex.Count);
                GenerateBall(emptyIndex[tmpIndex], _nextBalls[index]);
                _ballChars[emptyIndex[tmpIndex]] = (char)(_nextBalls[index] + 48);
                // Saved after each placement, so a ball is never on the board without also being
                // in the saved string.
                PlayerPrefs.SetString(BALLS, new string(_ballChars));
                positions.Add(emptyIndex[tmpIndex]);
                emptyIndex.RemoveAt(tmpIndex);
            }
        }

        // Used as a set: a ball found in several lines is removed once.
        Dictionary<int, bool> eliminates = new Dictionary<int, bool>();
        for (int index = 0; index < positions.Count; index++)
        {
            // Lines are checked only after all queued balls are placed, so a line completed by two
            // new balls together is found.
            List<int> result = Eliminate(positions[index]);
            for (int i = 0; i < result.Count; i++)
            {
                eliminates[result[i]] = true;
            }
        }
        // Removal caused by dropped balls clears cells but adds no score.
        if (eliminates.Count > 0)
        {
            foreach (int item in eliminates.Keys)
            {
                _balls[item].SetEliminate();
                _balls.Remove(item);
                _ballChars[item] = '0';
            }
            PlayerPrefs.SetString(BALLS, new string(_ballChars));
        }

    }

    /// <summary>
    /// player點擊了遊戲面板
    /// 可能是球也可能是空格
    /// </summary>
    /// <param name="posIndex"></param>
    public void ClickPos(int posIndex)
    {
        // Clicks are ignored while the selected ball moves, which keeps the selection fixed until
        // CheckEliminate uses it.
        if (_chooseIndex >= 0 && _balls[_chooseIndex].IsMoving)//球移動中
            return;
        // Clicking a ball selects it, replacing any earlier selection; clicking the selected ball
        // again only re-marks it.
        if (_balls.ContainsKey(posIndex))
        {
            //是球
            _posBtns[posIndex].SetCursor(1);
            //若已選至其他球，本次按的球
            if (_chooseIndex >= 0 && _chooseIndex != posIndex)
                _posBtns[_chooseIndex].SetCursor(0);

            _chooseIndex = posIndex;
            if (_chooseTarget >= 0)
            {
                _posBtns[_chooseTarget].SetCursor(0);
                _chooseTarget = -1;
            }
        }
        else//不是球
        {
            //若之前已選定球，則移動
            if (_chooseIndex >= 0)
            {
                // In double-click mode, the first click finds the path and marks the cell, and a
                // second click on the same cell moves the ball along the _path found by the first.
                if (PlayerPrefs.GetInt(DOUBLECLICK) == 1)//雙點擊
                {
                    if (_chooseTarget == posIndex)//檢查為重複點擊，移動
                        _balls[_chooseIndex].SetMove(_path);
                    else//設置目標
                        ClickTarget(posIndex);
                }
                else
                    ClickTarget(posIndex);
            }
        }
    }

    /// <summary>
    /// Path search from the selected ball to posIndex; on success it either marks the cell
    /// (double-click mode) or starts the move at once.
    /// </summary>
    void ClickTarget(int posIndex)
    {
        if (_chooseTarget >= 0)
            _posBtns[_chooseTarget].SetCursor(0);
        _chooseTarget = posIndex;
        //尋路
        if (FindPath(_chooseIndex, posIndex))
        {
            _posBtns[posIndex].SetCursor(2);
            // In double-click mode the ball waits for the confirming click handled in ClickPos.
            if (PlayerPrefs.GetInt(DOUBLECLICK) == 1)
            {
                _chooseTarget = posIndex;
                return;
            }
            _balls[_chooseIndex].SetMove(_path);
        }
        else
            _chooseTarget = -1;
    }

    /// <summary>
    /// 尋路
    /// </summary>
    /// <param name="fromPos"></param>
    /// <param name="targetPos"></param>
    /// <returns></returns>
    bool FindPath(int fromPos, int targetPos)
    {
        // x is the column and y the row, matching the index x + y*9.
        int x = fromPos % 9;
        int y = fromPos / 9;
        List<List<int>> paths = new List<List<int>>();
        _path = new List<Vector2>();
        int pos;
        _allPath = new List<int>();
        // Neighbours are tried in the order y+1, x-1, x+1, y-1; an adjacent target returns a
        // one-step path at once.
        if (y < 8)
        {
            pos = x + (y + 1) * 9;
            if (pos == targetPos)
            {
                _path.Add(_posBtns[pos].transform.localPosition);
                return true;
            }
            // Only empty cells join the search. The origin holds the moving ball and never passes
            // this test, so it is never revisited.
            if (GetBallIndexByPosIndex(pos) == 0)
            {
                _allPath.Add(pos);
                paths.Add(new List<int> { pos });
            }
        }
        if (x > 0)
        {
            pos = x - 1 + y * 9;
            if (pos == targetPos)
            {
                _path.Add(_posBtns[pos].transform.localPosition);
                return true;
            }
            if (GetBallIndexByPosIndex(pos) == 0)
            {
                _allPath.Add(pos);
                paths.Add(new List<int> { pos });
            }
        }
        if (x < 8)
        {
            pos = x + 1 + y * 9;
            if (pos == targetPos)
            {
                _path.Add(_posBtns[pos].transform.localPosition);
                return true;
            }
            if (GetBallIndexByPosIndex(pos) == 0)
            {
                _allPath.Add(pos);
                paths.Add(new List<int> { pos });
            }
        }
        if (y > 0)
        {
            pos = x + (y - 1) * 9;
            if (pos == targetPos)
            {
                _path.Add(_posBtns[pos].transform.localPosition);
                return true;
            }
            if (GetBallIndexByPosIndex(pos) == 0)
            {
                _allPath.Add(pos);
                paths.Add(new List<int> { pos });
            }
        }
        // Returns either one complete path that ends at the target, or an empty list when the
        // target cannot be reached.
        paths = IterationPath(paths, targetPos);
        if (paths.Count == 1)
        {
            for (int i = 0; i < paths[0].Count; i++)
            {
                // The cell indices become button local positions, which are the points the ball
                // follows.
                _path.Add(_posBtns[paths[0][i]].transform.localPosition);
            }
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// 尋路
    /// </summary>
    /// <param name="path"></param>
    /// <param name="targetPos"></param>
    List<List<int>> IterationPath(List<List<int>> path, int targetPos)
    {
        List<List<int>> result = new List<List<int>>();
        int x, y, pos;
        for (int i = 0; i < path.Count; i++)
        {
            // Only the last cell of each path is expanded.
            x = path[i][path[i].Count - 1] % 9;
            y = path[i][path[i].Count - 1] / 9;
            if (y < 8)
            {
                pos = x + (y + 1) * 9;
                // The target is tested before the emptiness test, so the clicked empty cell ends
                // the search as soon as it is adjacent.
                if (pos == targetPos)
                {
                    path[i].Add(pos);
                    return new List<List<int>>() { path[i] };
                }
                // A cell claimed by an earlier path at this depth or before is skipped, so each
                // cell is reached only by the first, shortest route.
                if (GetBallIndexByPosIndex(pos) == 0 && !_allPath.Contains(pos))
                {
                    result.Add(new List<int>(path[i]));
                    result[result.Count - 1].Add(pos);
                    _allPath.Add(pos);
                }
            }
            if (x > 0)
            {
                pos = x - 1 + y * 9;
                if (pos == targetPos)
                {
                    path[i].Add(pos);
                    return new List<List<int>>() { path[i] };
                }
                if (GetBallIndexByPosIndex(pos) == 0 && !_allPath.Contains(pos))
                {
                    result.Add(new List<int>(path[i]));
                    result[result.Count - 1].Add(pos);
                    _allPath.Add(pos);
                }
            }
            if (x < 8)
            {
                pos = x + 1 + y * 9;
                if (pos == targetPos)
                {
                    path[i].Add(pos);
                    return new List<List<int>>() { path[i] };
                }
                if (GetBallIndexByPosIndex(pos) == 0 && !_allPath.Contains(pos))
                {
                    result.Add(new List<int>(path[i]));
                    result[result.Count - 1].Add(pos);
                    _allPath.Add(pos);
                }
            }
            if (y > 0)
            {
                pos = x + (y - 1) * 9;
                if (pos == targetPos)
                {
                    path[i].Add(pos);
                    return new List<List<int>>() { path[i] };
                }
                if (GetBallIndexByPosIndex(pos) == 0 && !_allPath.Contains(pos))
                {
                    result.Add(new List<int>(path[i]));
                    result[result.Count - 1].Add(pos);
                    _allPath.Add(pos);
                }
            }
        }
        // One recursion per step outward; it ends once no unvisited empty cell is reachable, so
        // the depth is bounded by the 81 cells.
        if (result.Count > 0)
            return IterationPath(result, targetPos);
        else
            return result;
    }

    /// <summary>
    /// 檢查消除
    /// </summary>
    public void CheckEliminate()
    {
        // The Ball object itself has already moved; this re-keys it from its origin cell to its
        // landing cell.
        _balls[_chooseTarget] = _balls[_chooseIndex];
        _posBtns[_chooseIndex].SetCursor(0);
        _posBtns[_chooseTarget].SetCursor(0);
        _balls.Remove(_chooseIndex);

        _ballChars[_chooseTarget] = (char)(_balls[_chooseTarget].BallIndex + 48);
        _ballChars[_chooseIndex] = '0';
        PlayerPrefs.SetString(BALLS, new string(_ballChars));
        //檢查消除
        Dictionary<int, bool> eliminates = new Dictionary<int, bool>();
        // Must run before the selection is reset, because _chooseTarget is the landing cell.
        List<int> result = Eliminate(_chooseTarget);

        _chooseTarget = -1;
        _chooseIndex = -1;

        // Eliminate can list the same cell more than once, so the dictionary counts each removed
        // ball once.
        for (int i = 0; i < result.Count; i++)
        {
            eliminates[result[i]] = true;
        }
        if (eliminates.Count > 0)
        {
            foreach (int item in eliminates.Keys)
            {
                _balls[item].SetEliminate();
                _balls.Remove(item);
                _ballChars[item] = '0';
            }
            PlayerPrefs.SetString(BALLS, new string(_ballChars));
        }

        // A count of 5 scores 5, 6 scores 10 and 7 scores 20. A row of five crossing a column of
        // five at the landing cell removes 9 balls, scoring 2^4 * 5 = 80.
        if (eliminates.Count >= 5)//刪除加分
        {
            int score = (int)Mathf.Pow(2, eliminates.Count - 5) * 5;
            PlayerPrefs.SetInt(SCORE, PlayerPrefs.GetInt(SCORE) + score);
            Score.text = $"{PlayerPrefs.GetInt(SCORE)}";//重新取分數 以防快速點擊錯誤
            // The high score name is taken from the stored player name, not the text field.
            if (PlayerPrefs.GetInt(SCORE) > PlayerPrefs.GetInt(HEIGHSCORE))//是否破紀錄
            {
                PlayerPrefs.SetString(HEIGHSCORENAME, PlayerPrefs.GetString(SCORENAME));
                PlayerPrefs.SetInt(HEIGHSCORE, PlayerPrefs.GetInt(SCORE));
                HeighScore.text = Score.text;
                HeighScoreName.text = ScoreName.text;
            }
            BGMScript.EFSEliminate();//音效
            // A scoring move adds no new balls unless it empties the board.
            if (_balls.Count == 0)//全消光
            {
                NextBallsToBoard();
                GenerateNextBalls();
            }
        }
        else
        {
            // No line was formed, so the queue drops onto the board and a new queue is drawn.
            NextBallsToBoard();
            GenerateNextBalls();
        }


    }

    /// <summary>
    /// 檢查消除
    /// </summary>
    /// <param name="posIndex">按下去實際點位</param>
    /// <returns>被消除乒乓球</returns>
    List<int> Eliminate(int posIndex)
    {
        List<int> eliminates = new List<int>();
        // The colour to match starts as the ball at posIndex; it changes only while it is 8,
        // taking the first other ball met.
        int prevBallIndex = _balls[posIndex].BallIndex;
        int ballIndex;
        int x = posIndex % 9;
        int y = posIndex / 9;
        int pos;
        int ball;
        List<int> tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        // A walk stops at an empty cell, or at a ball that is neither 8 nor the colour being
        // matched. A different ball is adopted only while the colour is still 8.
        for (int i = x - 1; i >= 0; i--)
        {
            pos = i + y * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        for (int i = x + 1; i < 9; i++)
        {
            pos = i + y * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        // The count includes the ball at posIndex, so five means the landing ball plus four
        // neighbours.
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }

        // The same line again, walked right side first. With an 8 landing at x=4, 3s at x=2..3 and
        // 5s at x=5..8, the first pass adopts 3, stops at the 5s and counts 3; this pass adopts 5
        // and counts 5, so the line is removed.
        tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        for (int i = x + 1; i < 9; i++)
        {
            pos = i + y * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        for (int i = x - 1; i >= 0; i--)
        {
            pos = i + y * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }


        // Column, first walking toward y-1 and then toward y+1.
        tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        for (int i = y - 1; i >= 0; i--)
        {
            pos = x + i * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        for (int i = y + 1; i < 9; i++)
        {
            pos = x + i * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }


        // Column walked the other way round, for the same wildcard reason as the row.
        tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        for (int i = y + 1; i < 9; i++)
        {
            pos = x + i * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        for (int i = y - 1; i >= 0; i--)
        {
            pos = x + i * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }

        // Diagonal through (x-i, y-i) and (x+i, y+i); the backward walk may take min(x, y) steps.
        tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        int min = Mathf.Min(x, y);
        for (int i = 1; i <= min; i++)
        {
            pos = x - i + (y - i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        // The forward limit is 8 - max(x, y) steps: at x=2, y=5 the loop runs i = 1..3, reaching
        // (5, 8).
        min = 9 - Mathf.Max(x, y);
        for (int i = 1; i < min; i++)
        {
            pos = x + i + (y + i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }


        tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        min = 9 - Mathf.Max(x, y);
        for (int i = 1; i < min; i++)
        {
            pos = x + i + (y + i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        min = Mathf.Min(x, y);
        for (int i = 1; i <= min; i++)
        {
            pos = x - i + (y - i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }

        // Anti-diagonal through (x-i, y+i) and (x+i, y-i), each walk bounded by the nearer board
        // edge.
        tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        min = Mathf.Min(x, 8 - y);
        for (int i = 1; i <= min; i++)
        {
            pos = x - i + (y + i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        min = Mathf.Min(8 - x, y);
        for (int i = 1; i <= min; i++)
        {
            pos = x + i + (y - i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }

        tmpEliminate = new List<int>();
        tmpEliminate.Add(posIndex);
        ballIndex = prevBallIndex;
        min = Mathf.Min(8 - x, y);
        for (int i = 1; i <= min; i++)
        {
            pos = x + i + (y - i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        min = Mathf.Min(x, 8 - y);
        for (int i = 1; i <= min; i++)
        {
            pos = x - i + (y + i) * 9;
            //取得連接點位的球
            ball = GetBallIndexByPosIndex(pos);
            if (ball == 0)//空格
                break;
            if (ball != 8 && ball != ballIndex)//8為專用
            {
                if (ballIndex != 8)
                    break;
                ballIndex = ball;
            }
            tmpEliminate.Add(pos);
        }
        if (tmpEliminate.Count >= 5)
        {
            for (int i = 0; i < tmpEliminate.Count; i++)
            {
                eliminates.Add(tmpEliminate[i]);
            }
        }
        // Cells can appear more than once, since posIndex is in every qualifying pass and a
        // non-wildcard line passes in both orders; both callers dedupe.
        return eliminates;
    }


    /// <summary>
    /// 生成乒乓球
    /// </summary>
    /// <param name="posIndex"></param>
    /// <param name="ballIndex"></param>
    void GenerateBall(int posIndex, int ballIndex)
    {
        GameObject ballObj = Instantiate(BallPrefab);
        // Keeping local coordinates and copying the button's local position lines up only if
        // BallsTFM and PosTFM share the same local frame.
        ballObj.transform.SetParent(BallsTFM, false);
        ballObj.transform.localPosition = _posBtns[posIndex].transform.localPosition;
        // An existing entry for this cell is replaced in the dictionary.
        _balls[posIndex] = ballObj.GetComponent<Ball>();
        _balls[posIndex].SetPrefab(ballIndex, this);
    }


    /// <summary>
    /// 得到球的圖片索引
    /// </summary>
    /// <returns></returns>
    int GetBallIndexByPosIndex(int posIndex)
    {
        if (_balls.ContainsKey(posIndex))
            return _balls[posIndex].BallIndex;
        else
            return 0;
    }

    /// <summary>
    /// Same cell layout, with the index given as a column and a row.
    /// </summary>
    int GetBallIndexByPos(int x, int y)
    {
        int posIndex = x + y * 9;
        return GetBallIndexByPosIndex(posIndex);
    }

    /// <summary>
    /// 設置單雙擊
    /// </summary>
    /// <param name="val"></param>
    void SetDoubleClick(bool val)
    {
        if (val)
            PlayerPrefs.SetInt(DOUBLECLICK, 1);
        else
            PlayerPrefs.SetInt(DOUBLECLICK, 0);
    }

    /// <summary>
    /// 開啟新遊戲面板
    /// </summary>
    void ShowNewGame()
    {
        Mask.SetActive(true);
        NewGameObj.SetActive(true);
    }

    /// <summary>
    /// 開啟遊戲設定面板
    /// </summary>
    void ShowSetGame()
    {
        Mask.SetActive(true);
        SetGameObj.SetActive(true);
    }

    /// <summary>
    /// 關閉遊戲
    /// </summary>
    void QuitGames()
    {
        Application.Quit();
    }

    /// <summary>
    /// 設置玩家名稱
    /// </summary>
    /// <param name="val"></param>
    void SetPlayerName(string val)
    {
        if (val != null && val.Length > 0)
            PlayerPrefs.SetString(SCORENAME, val);
    }
    /// <summary>
    /// 設置遊戲難度
    /// </summary>
    /// <param name="val">設定值</param>
    /// <param name="level">難度類別</param>
    void SetLevel(bool val, int level)
    {
        if (val)
            PlayerPrefs.SetInt(LEVEL, level);
    }

    /// <summary>
    /// 開始新遊戲到確認事項
    /// </summary>
    void StartNewGame()
    {
        if (NameInput.text.Length == 0)
            NameInput.text = "Player";
        ScoreName.text = NameInput.text;
        PlayerPrefs.SetString(SCORENAME, ScoreName.text);
        Score.text = "0";
        PlayerPrefs.SetInt(SCORE, 0);

        // Must come first: it creates _ballChars, which is still null when no board was saved.
        ClearBalls();
        // The first queue is placed at once by NextBallsToBoard, and the second call draws the
        // queue shown as the preview.
        GenerateNextBalls();
        NextBallsToBoard();
        GenerateNextBalls();
        CancelNewGame();
        PlayerPrefs.SetInt(FIRSTGAME, 1);
    }

    void ClearBalls()
    {
        for (int i = 0; i < BallsTFM.childCount; i++)
        {
            // Unity defers Destroy until the end of the frame, so childCount does not shrink while
            // this loop indexes the children.
            Destroy(BallsTFM.GetChild(i).gameObject);
        }
        _balls = new Dictionary<int, Ball>();
        // Clears the cell marks before the selection indices are reset.
        if (_chooseIndex >= 0)
            _posBtns[_chooseIndex].SetCursor(0);
        if (_chooseTarget >= 0)
            _posBtns[_chooseTarget].SetCursor(0);
        _chooseIndex = -1;
        _chooseTarget = -1;
        string result = "";
        for (int i = 0; i < 81; i++)
        {
            result += "0";
        }
        PlayerPrefs.SetString(BALLS, result);
        _ballChars = result.ToCharArray();
    }

    /// <summary>
    /// 取消開始新遊戲
    /// </summary>
    void CancelNewGame()
    {
        Mask.SetActive(false);
        NewGameObj.SetActive(false);
    }

    /// <summary>
    /// 取得遊戲音量
    /// </summary>
    /// <returns></returns>
    public int GetBGM()
    {
        return PlayerPrefs.GetInt(BGMKEY);
    }

    /// <summary>
    /// 設定BGM音量
    /// </summary>
    /// <param name="val"></param>
    void SetBGM(bool val)
    {
        if (val)
            PlayerPrefs.SetInt(BGMKEY, 1);
        else
            PlayerPrefs.SetInt(BGMKEY, 0);
    }

    /// <summary>
    /// 取得音效音量
    /// </summary>
    /// <returns></returns>
    public int GetBGS()
    {
        return PlayerPrefs.GetInt(BGSKEY);
    }

    /// <summary>
    /// 設定BGS音量
    /// </summary>
    /// <param name="val"></param>
    void SetBGS(bool val)
    {
        if (val)
            PlayerPrefs.SetInt(BGSKEY, 1);
        else
            PlayerPrefs.SetInt(BGSKEY, 0);
    }

    /// <summary>
    /// 設置球移動速度
    /// </summary>
    /// <param name="val"></param>
    /// <param name="speedlevel"></param>
    void SetSpeed(bool val, int speedlevel)
    {
        // Events for a toggle turning off are ignored, so only the toggle being turned on sets the
        // speed.
        if (val)
        {
            PlayerPrefs.SetInt(MOVESPEED, speedlevel);
            if (speedlevel == 0)
                MoveSpeed = 20f;
            else
                MoveSpeed = 50f;
        }
    }

    /// <summary>
    /// 關閉遊戲設定面板
    /// </summary>
    void CloseSetGame()
    {
        Mask.SetActive(false);
        SetGameObj.SetActive(false);
    }
}
