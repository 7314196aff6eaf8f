/*
 * Runs a 10 by 10 block-placement game screen. Three offered figures are dragged onto a board of
 * 100 pooled cells. Full rows and columns are cleared for points, and play stops when no offered
 * figure fits, even after rotation. Update drives each frame: it deals new figures once all three
 * are used, starts a drag on press, snaps the dragged figure through UpdateDrag, and on release
 * lets PushFigureToBoard fill cells, queue delayed score tweens and line clears, then schedule
 * CheckGameOver. CheckGameOver opens the game-over or buy-rotations panel, and _waitReturn tells
 * the next OnShow to resume rather than reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using utils;

using Random = UnityEngine.Random;
using System;

class GameWnd : GuiScreen
{
    /// <summary>
    /// Indexed by a figure's colour index, which is drawn from the _smallCrystals range, so this
    /// array needs at least as many entries as _smallCrystals.
    /// </summary>
    [SerializeField]
    private Sprite[] _bigCrystals;
    [SerializeField]
    private Sprite[] _smallCrystals;

    /// <summary>
    /// The three offered slots; slots 1 and 2 are clones of slot 0 made in OnStart.
    /// </summary>
    private readonly FigureItem[] _figures = new FigureItem[3];
    /// <summary>
    /// Board cells in row-major order, index = x + y * 10. Vis marks a cell as occupied.
    /// </summary>
    private readonly List<FigureElement> _pool = new List<FigureElement>(100);
    private Text _bestScores;
    private Text _scores;
    private Text _rotations;
    private Button _btnRot;
    private Button _btnAdd;
    private ColorStorage[] _repainters;
    private NodeStorage _quality;
    private ParticleSystem _bkgFx;
    private CanvasGroup _board;
    private ParticleSystem _rotFx, _addFx;
    private Button _btnVad1, _btnVad2;
    private GameObject _gameOver, _buyRot;
    private CleanLineFx _cleanFx;
    private FigureItem _drag, _gameoverChecker;
    private RectTransform _self;
    /// <summary>
    /// _dragPos is the board index under the dragged figure's anchor, or -1 when it is off the
    /// board or cannot be placed there.
    /// </summary>
    private int _dragPos, _scoresVal;
    /// <summary>
    /// Lifts the dragged figure above the pointer by 40 units per figure row plus one, so a figure
    /// of height 2 sits 120 units higher.
    /// </summary>
    private readonly Vector2 _delta = new Vector2(0, 40);
    /// <summary>
    /// _changeFigures forces a fresh deal on the next Update. _waitReturn makes the next OnShow
    /// keep the board and score.
    /// </summary>
    private bool _changeFigures, _waitReturn;
    /// <summary>
    /// _curColor indexes _quality.Nodes and the repainters' colours. _dragFigIdx is the slot the
    /// dragged figure came from, or -1.
    /// </summary>
    private int _curColor, _dragFigIdx = -1;
    /// <summary>
    /// Seconds left until the next random recolour; reset to 60. The button handlers read a value
    /// above 58 as a recolour within the last two seconds.
    /// </summary>
    private float _repaintTimer;
    /// <summary>
    /// Set by the loaded event and cleared on load failure or after a reward. The video buttons
    /// also require IsLoaded().
    /// </summary>
    private bool _isVadLoaded;

    private BannerView _banner;
    private InterstitialAd _interAd;

    protected override void OnStart()
    {
        base.OnStart();
        _figures[0] = GetChild<FigureItem>("f");
        for (int i = 1; i < _figures.Length; ++i)
            _figures[i] = _figures[0].Clone<FigureItem>();
        _drag = GetChild<FigureItem>("drag");
        // A hidden copy of the drag figure that CheckGameOver rotates to test orientations without
        // touching the visible slots.
        _gameoverChecker = _drag.Clone<FigureItem>();
        _drag.Visible = false;
        _gameoverChecker.Visible = false;
        _self = GetComponent<RectTransform>();
        var cell = GetChild<FigureElement>("cell");

        // UpdateDrag reads _pool[99], so the pool must hold all 100 cells.
        Utils.ResizePool(_pool, cell, 100);
        _board = GetChild<CanvasGroup>("board");
        _bestScores = GetChild<Text>("txt_val_best_score");
        _scores = GetChild<Text>("txt_val_score");
        _repainters = GetComponentsInChildren<ColorStorage>();
        _quality = GetChild<NodeStorage>("quallity");
        _bkgFx = GetChild<ParticleSystem>("fx_background_Blue");
        _rotations = GetChild<Text>("txt_col");
        _btnRot = GetChild<Button>("btn_rotation");
        _btnAdd = GetChild<Button>("btn_add");
        // The click effects start inactive. The handlers switch them off and on again to replay
        // them.
        _rotFx = Utils.GetChild<ParticleSystem>(_btnRot.gameObject, "Fx_rbutton_click");
        _rotFx.gameObject.SetActive(false);
        _addFx = Utils.GetChild<ParticleSystem>(_btnAdd.gameObject, "Fx_rbutton_click");
        _addFx.gameObject.SetActive(false);
        _gameOver = GetNode("game_over");
        _btnVad1 = Utils.GetChild<Button>(_gameOver, "btn_adv");
        _buyRot = GetNode("buy");
        _btnVad2 = Utils.GetChild<Button>(_buyRot, "btn_adv");
        _cleanFx = GetComponentInChildren<CleanLineFx>();

        // The handlers go on the shared rewarded-video singleton. A failed load immediately
        // requests another.
        RewardBasedVideoAd.Instance.OnAdRewarded += (sender, reward) => GainVideoReward();
        RewardBasedVideoAd.Instance.OnAdLoaded += (sender, args) => _isVadLoaded = true;
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += (sender, args) =>
        {
            _isVadLoaded = false;
            RequestRewardedVideo();
        };
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Exactly one of the rotate and add buttons is shown, depending on whether any rotations
        // are left.
        _btnRot.gameObject.SetActive(DataStorage.Player.Rotations > 0);
        _btnAdd.gameObject.SetActive(DataStorage.Player.Rotations <= 0);
        _cleanFx.HideAll();

        // Slots enter 0.1 s apart: at 0.1, 0.2 and 0.3 s.
        var wait = 0.1f;
        for (var i = 0; i < _figures.Length; ++i)
        {
            var anim = _figures[i].GetComponentInChildren<Animation>();
            anim.gameObject.SetActive(false);
            (new TweenWait(wait, arg0 =>
            {
                anim.gameObject.SetActive(true);
                anim.Play("btn_move");
            })).DoAlive();
            wait += 0.1f;
        }

        // Coming back from another screen keeps the board and score. With a panel still open, the
        // theme goes back to colour 1; otherwise it gets a random colour.
        if (_waitReturn)
        {
            if (_buyRot.activeSelf || _gameOver.activeSelf)
                RepaintTo(1, 0.5f);
            else
                RepaitToRandomColor();
            _waitReturn = false;
            return;
        }

        // From here on a new game starts: full board opacity, no panels, zero score, colour 0
        // forced on all repainters, and every cell emptied.
        _board.alpha = 1;
        HideNodes();
        _scoresVal = 0; _curColor = 0;
        for (var i = 0; i < _repainters.Length; ++i)
            _repainters[i].SetColorFoce(_curColor);

        RepaitToRandomColor();
        for (var i = 0; i < _pool.Count; ++i)
            _pool[i].Vis = false;

        // Ads are requested only on mobile and only while OffAdv is false.
        if (Application.isMobilePlatform && !DataStorage.Player.OffAdv) {
            RequestBanner();
            RequestRewardedVideo();
            RequestInter();
        }

        // The next Update deals figures and runs the first game-over check.
        _changeFigures = true;
    }

    /// <summary>
    /// Chooses a colour other than the current one by stepping one index forward with wrap-around.
    /// With 4 nodes, a current 3 and a roll of 3, the result is 0.
    /// </summary>
    void RepaitToRandomColor()
    {
        var color = Random.Range(0, _quality.Nodes.Length);
        if (_curColor == color)
            color = (color + 1) % _quality.Nodes.Length;
        RepaintTo(color);
        _repaintTimer = 60.0f;
    }

    /// <summary>
    /// The old node always fades out over 1.5 s, while the new one fades in from alpha 0 over speed
    /// seconds. The repainters blend over the same time, and the background particles take
    /// repainter 0's colour.
    /// </summary>
    void RepaintTo(int color, float speed = 1.5f)
    {
        _quality.HideAll();
        _quality.Nodes[_curColor].SetActive(true);
        (new TweenFade(1.50f, _quality.Nodes[_curColor].GetComponent<Graphic>(), 0)).DoAlive();
        _curColor = color;
        _quality.Nodes[_curColor].SetActive(true);
        var tgr = _quality.Nodes[_curColor].GetComponent<Graphic>();
        tgr.GetComponent<CanvasRenderer>().SetAlpha(0);
        (new TweenFade(speed, tgr, 1)).DoAlive();
        for (var i = 0; i < _repainters.Length; ++i)
            _repainters[i].SetColorBlend(_curColor, speed);
        // The particle modules and the gradient are structs. The edited gradient has to be
        // assigned back through the module for the change to reach the system.
        var a = _bkgFx.colorOverLifetime;
        var mtg = a.color;
        mtg.color = _repainters[0].GetColor(_curColor);
        a.color = mtg;

        var main = _bkgFx.main;
        main.startColor = _repainters[0].GetColor(_curColor);
    }

    /// <summary>
    /// Deals three distinct random models with random rotation and colour. The difficulty tier
    /// depends on the score.
    /// </summary>
    void NextFigures()
    {
        int murt = 0, ketra = 0;
        // Below 800 every figure is level 0. From 800 to 2399, a roll under 30 gives level 1. From
        // 2400, a roll under 5 gives level 2, 5 to 34 gives level 1, and the rest level 0.
        if (_scoresVal >= 2400)
        {
            ketra = 5;
            murt = 35;
        }
        else if (_scoresVal >= 800)
            murt = 30;

        for (int i = 0; i < _figures.Length; ++i)
        {
            int type = Random.Range(0, 100);
            int lvl = 0;
            if (type < ketra)
                lvl = 2;
            else if (type < murt)
                lvl = 1;

            var model = Random.Range(0, DataStorage.Figures[lvl].Count);
            FigModel fg = null;
            // If an earlier slot already holds this model, the next model in the list is tried,
            // wrapping at the end, until an unused one is found.
            while (fg == null)
            {
                fg = DataStorage.Figures[lvl][model];
                for (int j = 0; j < i; ++j)
                    if (_figures[j].Model == fg)
                    {
                        fg = null;
                        model = (model + 1) % DataStorage.Figures[lvl].Count;
                        break;
                    }
            }
            _figures[i].Setup(fg);
            // Zero to three quarter turns give every orientation.
            var rots = Random.Range(0, 4);
            for (var j = 0; j < rots; ++j)
                _figures[i].Rotate();

            var sprt = Random.Range(0, _smallCrystals.Length);
            _figures[i].SetColor(sprt, _smallCrystals[sprt]);
        }

        // Entry animations are staggered 0.05 s apart; slots without an Animation are skipped.
        var wait = 0.05f;
        for (var i = 0; i < _figures.Length; ++i)
        {
            var anim = _figures[i].GetComponentInChildren<Animation>();
            if (anim == null)
                continue;
            anim.gameObject.SetActive(false);
            (new TweenWait(wait, arg0 =>
            {
                anim.gameObject.SetActive(true);
                anim.Play("btn_move");
            })).DoAlive();
            wait += 0.05f;
        }
    }

    void Update()
    {
        // The repaint timer only runs during play, while neither panel is open.
        if (!_gameOver.activeSelf && !_buyRot.activeSelf)
        {
            _repaintTimer -= Time.deltaTime;
            if (_repaintTimer < 0)
            {
                RepaitToRandomColor();
            }
        }

        // True when nothing is being dragged and all three slots are empty, meaning the hand is
        // used up.
        bool mt = !_drag.Visible;
        for (int i = 0; i < _figures.Length && mt; ++i)
            if (!_figures[i].IsEmpty)
                mt = false;

        if (mt || _changeFigures)
        {
            // NextFigures indexes levels 0 to 2, so dealing waits until more than two level lists
            // exist.
            if (DataStorage.Figures.Count > 2)
            {
                NextFigures();
                _changeFigures = false;
                CheckGameOver();
            }
        }

        if (_drag.Visible)
        {
            // On release the figure is placed, or handed back to its slot, by PushFigureToBoard.
            if (Input.GetMouseButtonUp(0))
            {
                PushFigureToBoard();
                _drag.Visible = false;
            }
            else
                UpdateDrag();
        }
        else if (Input.GetMouseButtonDown(0))
        {
            // On press, a filled pressed slot hands its model and large crystal sprite to the drag
            // figure and hides itself. The slot index is kept so the figure can be returned.
            for (var i = 0; i < _figures.Length; ++i)
                if (_figures[i].IsDown && !_figures[i].IsEmpty)
                {
                    _drag.Visible = true;
                    _drag.Setup(_figures[i].Model);
                    _drag.SetColor(_figures[i].ColorIdx, _bigCrystals[_figures[i].ColorIdx]);
                    _drag.PlayDragAnim();
                    UpdateDrag();
                    _figures[i].Hide();
                    _dragFigIdx = i;
                    Manager.PlaySound("click");
                }
        }

        _bestScores.text = DataStorage.Player.BestScores.ToString();
        _scores.text = _scoresVal.ToString();
        // The rotation counter is blanked while OffAdv is set.
        _rotations.text = DataStorage.Player.OffAdv ? string.Empty : DataStorage.Player.Rotations.ToString();
        // A new best score is saved. The player's entry in the shared score list is raised and
        // re-sorted only if the new score beats the stored one.
        if (DataStorage.Player.BestScores < _scoresVal)
        {
            DataStorage.Player.BestScores = _scoresVal;
            var data = FacebookData.GetUserInfo(DataStorage.Player.Vid);
            if (data != null && _scoresVal > data.Scores)
            {
                data.Scores = _scoresVal;
                FacebookData.DoSort();
            }
            Saver.DoSave();
        }
        _btnVad1.gameObject.SetActive(RewardBasedVideoAd.Instance.IsLoaded() && _isVadLoaded && !DataStorage.Player.OffAdv);
        _btnVad2.gameObject.SetActive(RewardBasedVideoAd.Instance.IsLoaded() && _isVadLoaded && !DataStorage.Player.OffAdv);
    }

    /// <summary>
    /// Handles the screen's buttons; any other name goes to the base handler.
    /// </summary>
    protected override void OnBtnClick(string btn, ButtonAnims.ClickAction action)
    {
        if (btn == "btn_adv")
        {
            if (RewardBasedVideoAd.Instance.IsLoaded())
                RewardBasedVideoAd.Instance.Show();
        }
        else if (btn == "btn_rotation")
        {
            if (DataStorage.Player.Rotations > 0)
            {
                // With OffAdv set, rotations are not spent.
                if (!DataStorage.Player.OffAdv)
                {
                    --DataStorage.Player.Rotations;
                    Saver.DoSave();
                }
                for (var i = 0; i < _figures.Length; ++i)
                    _figures[i].Rotate();
                _btnRot.gameObject.SetActive(DataStorage.Player.Rotations > 0);
                _btnAdd.gameObject.SetActive(DataStorage.Player.Rotations <= 0);
                CheckGameOver();
            }
            // The effect is replayed even when no rotation was left.
            _rotFx.gameObject.SetActive(false);
            _rotFx.gameObject.SetActive(true);
        }
        else if (btn == "btn_retry")
        {
            _waitReturn = false;
            // A full reset to a new game, since _waitReturn is cleared first.
            OnShow();
        }
        else if (btn == "btn_add")
        {
            // Leaving to get rotations: the board is kept for the return, and the screen switches
            // after 0.5 s.
            _waitReturn = true;
            _addFx.gameObject.SetActive(false);
            _addFx.gameObject.SetActive(true);
            RepaintTo(0, _repaintTimer > 58 ? 1.5f : 0.5f);
            DelayedSwitch(action.Action, 0.5f);
        }
        else if (btn == "btn_store")
        {
            MoveFigures();
            _waitReturn = true;
            RepaintTo(0, _repaintTimer > 58 ? 1.5f : 0.5f);
            DelayedSwitch(action.Action, 0.5f);
        }
        else if (btn == "btn_back")
        {
            // Unlike add and store, back leaves _waitReturn unset, so the next OnShow starts a new
            // game.
            MoveFigures();
            RepaintTo(0, _repaintTimer > 58 ? 1.5f : 0.5f);
            DelayedSwitch(action.Action, 0.5f);
        }
        else if (btn == "btn_share")
        {
            // The game-over panel is hidden for the screenshot and shown again 0.05 s later.
            _gameOver.SetActive(false);
            (new TweenSequence()).Add(new TweenWait(0.05f, arg0 =>
            {
                Utils.ShareScreen();
            })).Add(new TweenWait(0.05f, arg0 =>
            {
                _gameOver.SetActive(true);
            }));
        }
        else
            base.OnBtnClick(btn, action);
    }

    /// <summary>
    /// Plays the slots' leave animation at 0, 0.05 and 0.1 s.
    /// </summary>
    void MoveFigures()
    {
        var wait = 0.0f;
        for (var i = 0; i < _figures.Length; ++i)
        {
            var anim = _figures[i].GetComponentInChildren<Animation>();
            anim.gameObject.SetActive(false);
            (new TweenWait(wait, arg0 =>
            {
                anim.gameObject.SetActive(true);
                anim.Play("btn_leave");
            })).DoAlive();
            wait += 0.05f;
        }
    }

    /// <summary>
    /// Places the drag figure above the pointer, then converts the figure's anchor into a board
    /// index. Cell pitch comes from the screen distance between cells 0 and 1. The board edges lie
    /// half a pitch beyond the centres of cells 0 and 99.
    /// </summary>
    void UpdateDrag()
    {
        Vector2 pp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_self, Input.mousePosition, Camera.main, out pp);
        _drag.Pos = pp + _delta * (_drag.Model.Height + 1);

        var pos = _drag.GetAnchorPos();
        var delta = _pool[1].ScreenPos().x - _pool[0].ScreenPos().x;
        var posX = _pool[0].ScreenPos().x - delta / 2;
        var rightX = _pool[99].ScreenPos().x + delta / 2;
        var posY = _pool[0].ScreenPos().y + delta / 2;
        var deadY = _pool[99].ScreenPos().y - delta / 2;

        // Rows count downwards on screen. With cell 0 at (100, 900), a pitch of 50 and an anchor
        // at (180, 860): x = floor(105 / 50) = 2, y = floor(65 / 50) = 1, so _dragPos = 12.
        var x = Mathf.FloorToInt((pos.x - posX) / delta);
        var y = Mathf.FloorToInt((posY - pos.y) / delta);

        if (pos.x < posX || pos.x > rightX || pos.y > posY || pos.y < deadY)
            _dragPos = -1;
        else
            _dragPos = y * 10 + x;

        // On a valid cell, the figure snaps so that its anchor lies on that cell's centre.
        if (_dragPos < 0 || _dragPos >= 100 || !CanPlaceFigure(_dragPos, _drag.Model))
            _dragPos = -1;
        else
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_self, _pool[_dragPos].ScreenPos(), Camera.main, out pp);
            _drag.Pos = pp - _drag.GetAnchorLocalPos();
        }
    }

    bool CanPlaceFigure(int cell, FigModel fig)
    {
        // Splits an index into column and row: 37 gives x = 7, y = 3.
        return CanPlaceFigure(cell % 10, cell / 10, fig);
    }

    /// <summary>
    /// The anchor is the first set bit in a row-major scan of the mask. The origin is shifted so
    /// that bit lands on (boardX, boardY). Every set bit must then fall inside the board on an
    /// empty cell. Example: a width-2 mask of 0,1,1,1 at (5,5) shifts the origin to (4,5) and
    /// checks (5,5), (4,6) and (5,6). An all-clear mask passes.
    /// </summary>
    bool CanPlaceFigure(int boardX, int boardY, FigModel fig)
    {
        var inited = false;
        for (var i = 0; i < fig.Height; ++i)
            for (var j = 0; j < fig.Width; ++j)
            {
                var bt = fig.Bits[j + i * fig.Width];
                if (!inited && bt)
                {
                    inited = true;
                    boardX -= j;
                    boardY -= i;
                }
                if (bt)
                {
                    if (boardX + j < 0 || boardX + j >= 10 || boardY + i >= 10 || boardY + i < 0 || _pool[boardX + j + (boardY + i) * 10].Vis)
                        return false;
                }
            }
        return true;
    }

    void PushFigureToBoard()
    {
        // With _dragPos = -1, C# gives x = -1 and y = 0. The anchor then falls off the left edge,
        // the check fails, and the slot gets its model back.
        var x = _dragPos % 10;
        var y = _dragPos / 10;
        if (!CanPlaceFigure(x, y, _drag.Model))
        {
            _figures[_dragFigIdx].Setup(_figures[_dragFigIdx].Model);
            _dragFigIdx = -1;
            return;
        }
        Manager.PlaySound("drop");
        _dragFigIdx = -1;

        var fg = _drag.Model;
        var xxa = 0.0f;
        var inited = false;
        // Each placed cell is worth 4 + 2 × Difficulty, so four cells at difficulty 1 give 24.
        // Each award lands 0.2 s after the previous one, while the drop animations run 0.1 s
        // apart.
        var elScore = 4 + _drag.Model.Difficulty * 2;
        for (var i = 0; i < fg.Height; ++i)
            for (var j = 0; j < fg.Width; ++j)
            {
                if (!inited)
                {
                    if (fg.Bits[j + i * fg.Width])
                    {
                        inited = true;
                        x -= j;
                        y -= i;
                    }
                }
                if (fg.Bits[j + i * fg.Width])
                {
                    (new TweenWait(xxa * 2, arg =>
                    {
                        _scoresVal += elScore;
                    })).DoAlive();
                    _pool[x + j + (y + i) * 10].Vis = true;
                    _pool[x + j + (y + i) * 10].SetSprite(_bigCrystals[_drag.ColorIdx]);
                    _pool[x + j + (y + i) * 10].PlayDropAnim(xxa);
                    xxa += 0.1f;
                }
            }

        // Rows and columns are scanned after the new cells are marked, so one placement can
        // complete both.
        var fullRows = new List<int>(5);
        var fullCols = new List<int>(5);
        var inRow = true;
        for (var i = 0; i < 10; ++i)
        {
            inRow = true;
            for (var j = 0; j < 10; ++j)
            {
                if (!_pool[j + i * 10].Vis)
                {
                    inRow = false;
                    break;
                }
            }
            if (inRow)
                fullRows.Add(i);
        }
        var inCol = true;
        for (var i = 0; i < 10; ++i)
        {
            inCol = true;
            for (var j = 0; j < 10; ++j)
            {
                if (!_pool[i + j * 10].Vis)
                {
                    inCol = false;
                    break;
                }
            }
            if (inCol)
                fullCols.Add(i);
        }

        // Clearing starts 0.3 s after the last drop delay. Each line hides from the middle
        // outwards: cells 4 and 5 first, down to 0 and 9, 0.05 s apart, with lines starting 0.5 s
        // apart.
        xxa += 0.3f;
        var xxb = xxa;
        for (var i = 0; i < fullRows.Count; ++i)
        {
            (new TweenWait(xxa + 0.5f * i, arg0 => Manager.PlaySound("line_collect"))).DoAlive();

            var row = fullRows[i];
            for (int j = 0; j < 5; ++j)
            {
                _pool[4 - j + row * 10].PlayHideAnim(xxa + j * 0.05f + 0.5f * i);
                _pool[5 + j + row * 10].PlayHideAnim(xxa + j * 0.05f + 0.5f * i);
                (new TweenWait(xxa + 0.5f + j * 0.15f + i * 0.27f, arg =>
                {
                    // Five awards per line of 7 + rows + columns. A lone row gives 5 × 8 = 40; a
                    // row and a column together give 5 × 9 each, 90 in all.
                    _scoresVal += 7 + fullRows.Count + fullCols.Count;
                })).DoAlive();
                // xxb tracks the latest clear timing, so the game-over check is scheduled after
                // it.
                xxb = Mathf.Max(xxb, xxa + 0.1f + j * 0.05f + i * 0.6f);
            }
        }
        for (var i = 0; i < fullCols.Count; ++i)
        {
            (new TweenWait(xxa + 0.5f * i, arg0 => Manager.PlaySound("line_collect"))).DoAlive();

            var col = fullCols[i];
            for (int j = 0; j < 5; ++j)
            {
                _pool[col + (4 - j) * 10].PlayHideAnim(xxa + j * 0.05f + 0.5f * i);
                _pool[col + (5 + j) * 10].PlayHideAnim(xxa + j * 0.05f + 0.5f * i);
                (new TweenWait(xxa + 0.5f + j * 0.17f + i * 0.27f, arg =>
                {
                    _scoresVal += 7 + fullRows.Count + fullCols.Count;
                })).DoAlive();
                xxb = Mathf.Max(xxb, xxa + 0.1f + j * 0.06f + i * 0.6f);
            }
        }

        // xxa - 0.3 is 0.1 s after the last cell's drop begins.
        _cleanFx.Run(xxa - 0.3f, fullRows, fullCols, _repainters[0]);

        (new TweenWait(xxb + 0.1f, arg0 => CheckGameOver())).DoAlive();
    }

    /// <summary>
    /// Tries all 100 cells as the anchor and stops at the first fit.
    /// </summary>
    bool CanFoundPlaceForFigure(FigModel fig)
    {
        for (var i = 0; i < 10; ++i)
            for (var j = 0; j < 10; ++j)
                if (CanPlaceFigure(j, i, fig))
                    return true;
        return false;
    }

    /// <summary>
    /// Tests whether any held figure fits as it is. If none does, it tests the other orientations
    /// and opens the matching panel when needed.
    /// </summary>
    void CheckGameOver()
    {
        bool mt = !_drag.Visible;
        for (int i = 0; i < _figures.Length; ++i)
            if (!_figures[i].IsEmpty)
            {
                mt = false;
                break;
            }

        // With no drag and an empty hand, nothing needs checking; the next Update deals a new
        // hand.
        if (mt)
            return;

        var canPlace = false;
        var checkRotate = false;
        for (int i = 0; i < _figures.Length; ++i)
            if (!_figures[i].IsEmpty || (_drag.Visible && _dragFigIdx == i))
                if (CanFoundPlaceForFigure(_figures[i].Model))
                {
                    canPlace = true;
                    break;
                }
        if (!canPlace)
        {
            checkRotate = true;
            _gameoverChecker.Visible = true;
            for (int i = 0; i < _figures.Length && !canPlace; ++i)
                if (!_figures[i].IsEmpty || (_drag.Visible && _dragFigIdx == i))
                {
                    _gameoverChecker.Setup(_figures[i].Model);
                    // Tries the remaining three orientations; after a hit the rotations still owed,
                    // after a miss a fourth one, turn the shared model back to where it was.
                    for (int j = 0; j < 3; ++j)
                    {
                        _gameoverChecker.Rotate();
                        if (CanFoundPlaceForFigure(_gameoverChecker.Model))
                        {
                            canPlace = true;
                            for (int k = j + 1; k < 4; ++k)
                                _gameoverChecker.Rotate();
                            break;
                        }
                    }
                    if (!canPlace)
                        _gameoverChecker.Rotate();
                }
            _gameoverChecker.Visible = false;
        }
        // No orientation of any figure fits: game over.
        if (!canPlace)
        {
            Manager.PlaySound("game_over");
            _board.alpha = 0.1f;
            RepaintTo(1, 0.5f);
            OnShowNode(_gameOver);
            if (_interAd != null && _interAd.IsLoaded())
                _interAd.Show();
        }
        else if (checkRotate && DataStorage.Player.Rotations <= 0)
        {
            Manager.PlaySound("game_over");
            _board.alpha = 0.1f;
            RepaintTo(1, 0.5f);
            OnShowNode(_buyRot);
            if (_interAd != null && _interAd.IsLoaded())
                _interAd.Show();
        }
    }

    /// <summary>
    /// Shows a panel and staggers its buttons' entry animations 0.05 s apart.
    /// </summary>
    void OnShowNode(GameObject node)
    {
        node.SetActive(true);

        var buttons = node.GetComponentsInChildren<ButtonAnims>();
        for (var i = 0; i < buttons.Length; ++i)
            buttons[i].PlayAnim("btn_move", i * 0.05f);
    }

    /// <summary>
    /// Grants 10 rotations and saves. The game-over panel opens only when no orientation fits, so
    /// in that case the screen leaves through "_back_". With _waitReturn untouched there, the next
    /// OnShow starts fresh. Otherwise the panels close, play resumes, the board is checked again
    /// and another video is requested.
    /// </summary>
    void GainVideoReward()
    {
        _board.alpha = 1;
        DataStorage.Player.Rotations += 10;
        Saver.DoSave();
        _btnRot.gameObject.SetActive(DataStorage.Player.Rotations > 0);
        _btnAdd.gameObject.SetActive(DataStorage.Player.Rotations <= 0);

        _isVadLoaded = false;
        if (_gameOver.activeSelf)
        {
            var wait = 0.0f;
            for (var i = 0; i < _figures.Length; ++i)
            {
                var anim = _figures[i].GetComponentInChildren<Animation>();
                anim.gameObject.SetActive(false);
                (new TweenWait(wait, arg0 =>
                {
                    anim.gameObject.SetActive(true);
                    anim.Play("btn_leave");
                })).DoAlive();
                wait += 0.05f;
            }
            RepaintTo(0, _repaintTimer > 58 ? 1.5f : 0.5f);
            DelayedSwitch("_back_", 0.5f);
        }
        else
        {
            _gameOver.SetActive(false);
            _buyRot.SetActive(false);
            RepaitToRandomColor();
            CheckGameOver();
            RequestRewardedVideo();
        }
    }

    /// <summary>
    /// An existing banner is shown again; otherwise one bottom banner is created and loaded. Every
    /// ad request here is tagged for child-directed treatment.
    /// </summary>
    private void RequestBanner()
    {
        if (_banner != null)
        {
            _banner.Show();
            return;
        }
        string id = "ADMOB_BANNER_UNIT_ID";
        _banner = new BannerView(id, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().TagForChildDirectedTreatment(true).Build();
        _banner.LoadAd(request);
    }

    /// <summary>
    /// The interstitial is created once. Closing it requests the next one, and each call loads a
    /// new request.
    /// </summary>
    private void RequestInter()
    {
        string id = "ADMOB_INTERSTITIAL_UNIT_ID";
        if (_interAd == null)
        {
            _interAd = new InterstitialAd(id);
            _interAd.OnAdClosed += (sender, args) => RequestInter();
        }
        AdRequest request = new AdRequest.Builder().TagForChildDirectedTreatment(true).Build();
        _interAd.LoadAd(request);
    }

    private void RequestRewardedVideo()
    {
        string id = "ADMOB_REWARDED_UNIT_ID";
        AdRequest request = new AdRequest.Builder().TagForChildDirectedTreatment(true).Build();
        RewardBasedVideoAd.Instance.LoadAd(request, id);
    }

    /// <summary>
    /// Hides the banner while the screen is away. RequestBanner shows it again on a later OnShow
    /// when ads apply.
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();
        if (_banner != null)
            _banner.Hide();
    }
}
