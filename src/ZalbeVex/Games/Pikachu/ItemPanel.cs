/*
 * Runs a tile-pairing board made of a grid of CellPanel cells, where each cell shows an item
 * sprite or is deactivated. Two selected cells with the same item are removed when a path of at
 * most three straight segments joins them, running through empty cells or the lanes just outside
 * the board. LoadNewLevel or ResumeLevel fill the grid through Reset. CheckCellsRemain then looks
 * for a joinable pair, keeps it as the hint, and either reshuffles while turns remain or raises
 * the end-of-level and no-move events. When a selection elsewhere fills ListCellSelected and fires
 * the static HandleSelectItemCompleted, MatchItems tests and draws the path, removes the pair,
 * shifts neighbouring cells by the level's rule and checks the board again. Cells are found by the
 * row-major index x + y * GameConfigs.WIDTH, and the code treats column 15 and row 8 as the last
 * column and row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalbeVex.Common;
using ZalbeVex.DesignPattern;

namespace ZalbeVex.Games.Pikachu
{
    /// <summary>
    /// The code relies on each cell's Coordinates matching its position in CellItem as x + y *
    /// GameConfigs.WIDTH, because it mixes lookups by coordinate and by index freely.
    /// </summary>
    public class ItemPanel : SingletonBehaviour<ItemPanel>
    {
        #region System Action
        /// <summary>
        /// These events start as empty delegates so they can be invoked without a null check; this
        /// one fires after a matched pair has been removed and the cells shifted, just before the
        /// board is checked again.
        /// </summary>
        public System.Action OnMatchItemsCorrected = delegate () { };
        /// <summary>
        /// CheckCellsRemain raises this with true when no pair can be joined and RemainTurn is 0.
        /// It raises it with false the first time a reshuffled board shows a joinable pair again.
        /// </summary>
        public System.Action<bool> OnChangeItems = delegate (bool t) { };
        /// <summary>
        /// Raised by CheckCellsRemain when fewer than two active cells remain.
        /// </summary>
        public System.Action OnEndLevel = delegate () { };
        /// <summary>
        /// Receives ArrCurrentState and ArrCellItem themselves, not copies, so a listener that
        /// keeps them sees them refilled on the next check. The event is skipped while
        /// firstInitCell is set.
        /// </summary>
        public System.Action<bool[], int[]> OnGetMatchInfo = delegate (bool[] t, int[] x) { };
        /// <summary>
        /// Static and without a default delegate. Start adds HandleMatchItems to it, and it is
        /// invoked once ListCellSelected holds two indices, either by the selecting code or by
        /// TestHint.
        /// </summary>
        public static System.Action HandleSelectItemCompleted;
        #endregion

        #region Properties
        /// <summary>
        /// Parallel to CellItem and true where the cell is active. Awake allocates it, and Reset
        /// and CheckCellsRemain fill it.
        /// </summary>
        public bool[] ArrCurrentState = null;
        /// <summary>
        /// Parallel to CellItem, holding each cell's ItemIndex; it is refreshed together with
        /// ArrCurrentState.
        /// </summary>
        public int[] ArrCellItem = null;
        /// <summary>
        /// Holds the indices of the chosen cells. MatchItems sorts it, reads the first two entries
        /// and clears it whether or not they match.
        /// </summary>
        public List<int> ListCellSelected = new List<int>();
        /// <summary>
        /// Holds the indices of active cells. CheckCellsRemain rebuilds it, and SetRandomCell
        /// shuffles a copy of it to deal items.
        /// </summary>
        public List<int> ListCellRemain = new List<int>();
        /// <summary>
        /// The first half of the shuffled remaining cells, which receive freshly chosen item ids.
        /// </summary>
        public List<int> ListCellCellRandom1 = new List<int>();
        /// <summary>
        /// The second half of the shuffled cells, which copy the ids of the first half position by
        /// position, so every id dealt into the first half appears again here and items stay in
        /// pairs.
        /// </summary>
        public List<int> ListCellCellRandom2 = new List<int>();
        /// <summary>
        /// Every grid cell in row-major order; Awake sizes the state arrays from its length, so it
        /// must be filled before Awake runs.
        /// </summary>
        public CellPanel[] CellItem;
        /// <summary>
        /// The first joinable pair found by the last CheckCellsRemain that found one, used by
        /// ShowHint and TestHint.
        /// </summary>
        public CellPanel[] HintItems;

        [SerializeField]
        private LineWinController lineController;
        [SerializeField]
        private List<Vector3> posItemDraw = new List<Vector3>();
        /// <summary>
        /// The item ids handed out to the first half in dealing order. InitCellItem(int) counts it
        /// to cap repeats, and SetRandomCell reads it by position for the second half.
        /// </summary>
        private List<int> itemInitialized = new List<int>();

        /// <summary>
        /// Top_Line, Btm_Line, Left_Line and Right_Line are world coordinates one cell step outside
        /// each board edge, set in Reset. HandleMatchLine_3 routes paths along these lanes.
        /// </summary>
        public float Top_Line;
        public float Btm_Line;
        public float Left_Line;
        public float Right_Line;

        /// <summary>
        /// Set when CheckCellsRemain reshuffles because no pair could be joined, and cleared once a
        /// reshuffled board has a joinable pair.
        /// </summary>
        private bool isChanging = false;
        /// <summary>
        /// Set by ShowHint and cleared after every match attempt in MatchItems.
        /// </summary>
        private bool isShowingHint = false;
        /// <summary>
        /// Starts at the cell count in Reset and drops by 2 per match. InitCellItem(int) uses it to
        /// choose how often an item id may repeat.
        /// </summary>
        private int countRemainCell = 0;
        /// <summary>
        /// While true, CheckCellsRemain does not raise OnGetMatchInfo. LoadNewLevel sets it from
        /// its argument, and the first successful match clears it.
        /// </summary>
        private bool firstInitCell = false;

        /// <summary>
        /// Stores the last pack id passed to HandleChangeIconPack.
        /// </summary>
        private int idCurrentPack = 0;
        /// <summary>
        /// The background ids from which SetRandomCellBackground picks one for the whole board.
        /// </summary>
        private int[] cellBackground;
        #endregion

        #region Check Line
        /// <summary>
        /// After a removal, slides the contents of the removed cell's column or row toward it
        /// according to MainGameController.Instance.Level. Each visited cell copies state and
        /// sprite from its neighbour, or from two away when the neighbour is empty and the next is
        /// not. The cell where the slide ends is deactivated and the loop stops. The Move helpers
        /// copy content rather than move objects, so the loop direction makes each cell read a
        /// source that has not been overwritten yet.
        /// </summary>
        private void ReArrangeAsCurrentLevel(CellPanel cell)
        {
            switch (MainGameController.Instance.Level)
            {
                //Di chuyển lên trên khi hết lượt
                case 1:
                    break;
                case 2:
                    // Contents slide toward row 0, pulling from larger y. A removed cell in row 8
                    // has nothing below it to pull.
                    if (cell.Coordinates.y == 8)
                        break;
                    for (int i = 0; i < CellItem.Length; i++)
                    {
                        // Ascending index reaches smaller rows first. Trace: removed (x,3) with
                        // A,B,C,D,E in rows 4 to 8 gives A,B,C,D,E in rows 3 to 7, and row 8 is
                        // deactivated.
                        if (CellItem[i].Coordinates.x == cell.Coordinates.x && CellItem[i].Coordinates.y >= cell.Coordinates.y)
                        {
                            // The two-step pull bridges a single empty cell, for example the
                            // second removed cell of the pair. The y < 7 check keeps y + 2 on the
                            // board.
                            if (CellItem[i].Coordinates.y < 7 &&
                                GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y + 1).CellDeactived &&
                               !GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y + 2).CellDeactived)
                            {
                                MoveUp(2, CellItem[i]);
                            }
                            else if (CellItem[i].Coordinates.y < 8 &&
                                    !GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y + 1).CellDeactived)
                            {
                                MoveUp(1, CellItem[i]);
                            }
                            else
                            {
                                // Reached at row 8, or when the cells beyond are empty. This cell
                                // becomes the new empty end and the slide stops.
                                GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                break;
                            }
                        }
                    }
                    break;
                //Di chuyển xuống dưới khi hết lượt
                case 3:
                    // Mirror of level 2: contents slide toward row 8, pulling from smaller y.
                    // Descending index reaches larger rows first, and a removed cell in row 0 has
                    // nothing above it to pull.
                    if (cell.Coordinates.y == 0) break;
                    for (int i = CellItem.Length - 1; i >= 0; i--)
                    {
                        if (CellItem[i].Coordinates.x == cell.Coordinates.x && CellItem[i].Coordinates.y <= cell.Coordinates.y)
                        {
                            // The y > 1 check keeps y - 2 on the board for the two-step pull.
                            if (CellItem[i].Coordinates.y > 1 &&
                                GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y - 1).CellDeactived &&
                               !GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y - 2).CellDeactived)
                            {
                                MoveDown(2, CellItem[i]);
                            }
                            else if (CellItem[i].Coordinates.y > 0 &&
                                   !GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y - 1).CellDeactived)
                            {
                                MoveDown(1, CellItem[i]);
                            }
                            else
                            {
                                // The slide ends here, at row 0 or where the cells above are
                                // empty.
                                GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                break;
                            }
                        }
                    }
                    break;
                //Di chuyển sang trái khi hết lượt
                case 4:
                    // Contents slide toward column 0, pulling from larger x in the same row. A
                    // removed cell in column 15 has nothing to pull.
                    if (cell.Coordinates.x == 15) break;
                    for (int i = 0; i < CellItem.Length; i++)
                    {
                        if (CellItem[i].Coordinates.y == cell.Coordinates.y && CellItem[i].Coordinates.x >= cell.Coordinates.x)
                        {
                            // The x < 14 check keeps x + 2 on the board.
                            if ((CellItem[i].Coordinates.x < 14) &&
                                 GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived &&
                                !GetCellItem(CellItem[i].Coordinates.x + 2, CellItem[i].Coordinates.y).CellDeactived)
                            {
                                MoveLeft(2, CellItem[i]);
                            }
                            else if ((CellItem[i].Coordinates.x < 15) &&
                                    !GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived)
                            {
                                MoveLeft(1, CellItem[i]);
                            }
                            else
                            {
                                GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                break;
                            }
                        }
                    }
                    break;
                //Di chuyển sang phải khi hết lượt
                case 5:
                    // Contents slide toward column 15, pulling from smaller x, so the loop runs by
                    // descending index. A removed cell in column 0 has nothing to pull.
                    if (cell.Coordinates.x == 0) break;
                    for (int i = CellItem.Length - 1; i >= 0; i--)
                    {
                        if (CellItem[i].Coordinates.y == cell.Coordinates.y && CellItem[i].Coordinates.x <= cell.Coordinates.x)
                        {
                            // The x > 1 check keeps x - 2 on the board.
                            if (CellItem[i].Coordinates.x > 1 &&
                                GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived &&
                               !GetCellItem(CellItem[i].Coordinates.x - 2, CellItem[i].Coordinates.y).CellDeactived)
                            {
                                MoveRight(2, CellItem[i]);
                            }
                            else if (CellItem[i].Coordinates.x > 0 &&
                                   !GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived)
                            {
                                MoveRight(1, CellItem[i]);
                            }
                            else
                            {
                                GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                break;
                            }
                        }
                    }
                    break;
                 //Di chuyển ra 2 bên khi hết lượt
                case 6:
                    // The board splits between columns 7 and 8, and each half slides toward its
                    // outer edge, leaving its inner column (7 or 8) empty. A removed cell already
                    // in column 7 or 8 needs no slide.
                    if (cell.Coordinates.x == 7 || cell.Coordinates.x == 8) break;
                    //Di chuyển từ phải sang
                    if (cell.Coordinates.x > 8)
                    {
                        // Trace: a cell removed at (12,y) makes columns 12, 11, 10 and 9 take from
                        // 11, 10, 9 and 8. Column 8 is then deactivated by the x == 8 branch, and
                        // the loop ends.
                        for (int i = CellItem.Length- 1; i >= 0; i--)
                        {
                            if (CellItem[i].Coordinates.y == cell.Coordinates.y && CellItem[i].Coordinates.x <= cell.Coordinates.x)
                            {
                                // The x > 9 check keeps x - 2 inside the right half, which starts
                                // at column 8.
                                if (CellItem[i].Coordinates.x > 9 &&
                                    GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived &&
                                   !GetCellItem(CellItem[i].Coordinates.x - 2, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveRight(2, CellItem[i]);
                                }
                                else if (CellItem[i].Coordinates.x > 8 &&
                                       !GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveRight(1, CellItem[i]);
                                }
                                else if ((CellItem[i].Coordinates.x == 8) || (CellItem[i].Coordinates.x > 8 &&
                                                                                GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived))
                                {
                                    GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                    break;
                                }
                            }
                        }
                    }
                    //Di chuyển từ trái sang
                    else
                    {
                        // Covers a removed cell in columns 0 to 6. Columns from the removed cell
                        // up to 6 take from their right neighbour, column 7 is deactivated, and
                        // the break stops the loop before it reaches the right half.
                        for (int i = 0; i < CellItem.Length; i++)
                        {
                            if (CellItem[i].Coordinates.y == cell.Coordinates.y && CellItem[i].Coordinates.x >= cell.Coordinates.x)
                            {
                                if ((CellItem[i].Coordinates.x < 6) &&
                                     GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived &&
                                    !GetCellItem(CellItem[i].Coordinates.x + 2, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveLeft(2, CellItem[i]);
                                }
                                else if ((CellItem[i].Coordinates.x < 7) &&
                                        !GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveLeft(1, CellItem[i]);
                                }
                                else if (CellItem[i].Coordinates.x == 7 || (CellItem[i].Coordinates.x < 7 &&
                                        GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived))
                                {
                                    GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                    break;
                                }
                            }
                        }
                    }
                    break;
                //Di chuyển ra ngoài khi hết lượt
                case 7:
                    // Each half slides toward the centre. The left half (x < 8) pulls from smaller
                    // x and empties column 0; the right half pulls from larger x and empties
                    // column 15. A removed cell on either outer edge needs no slide.
                    if (cell.Coordinates.x == 0 || cell.Coordinates.x == 15) break;
                    //Di chuyển từ phải sang
                    if (cell.Coordinates.x < 8)
                    {
                        for (int i = CellItem.Length - 1; i >= 0; i--)
                        {
                            if (CellItem[i].Coordinates.y == cell.Coordinates.y && CellItem[i].Coordinates.x <= cell.Coordinates.x)
                            {
                                // The x < 8 bound keeps the left half from copying across the
                                // centre.
                                if ((CellItem[i].Coordinates.x > 1 && CellItem[i].Coordinates.x < 8) &&
                                     GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived &&
                                    !GetCellItem(CellItem[i].Coordinates.x - 2, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveRight(2, CellItem[i]);
                                }
                                else if ((CellItem[i].Coordinates.x > 0 && CellItem[i].Coordinates.x < 8) &&
                                        !GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveRight(1, CellItem[i]);
                                }
                                else if ((CellItem[i].Coordinates.x == 0) ||
                                        ((CellItem[i].Coordinates.x > 0 && CellItem[i].Coordinates.x < 8) &&
                                          GetCellItem(CellItem[i].Coordinates.x - 1, CellItem[i].Coordinates.y).CellDeactived))
                                {
                                    GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                    break;
                                }
                            }
                        }
                    }
                    //Di chuyển từ trái sang
                    else
                    {
                        // Covers the right half: from the removed cell toward column 15, each cell
                        // takes from its right neighbour.
                        for (int i = 0; i < CellItem.Length; i++)
                        {
                            if (CellItem[i].Coordinates.y == cell.Coordinates.y && CellItem[i].Coordinates.x >= cell.Coordinates.x)
                            {
                                if ((CellItem[i].Coordinates.x < 14 && CellItem[i].Coordinates.x >= 8) &&
                                     GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived &&
                                    !GetCellItem(CellItem[i].Coordinates.x + 2, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveLeft(2, CellItem[i]);
                                }
                                else if ((CellItem[i].Coordinates.x < 15 && CellItem[i].Coordinates.x >= 8) &&
                                        !GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived)
                                {
                                    MoveLeft(1, CellItem[i]);
                                }
                                else if ((CellItem[i].Coordinates.x == 15) ||
                                        ((CellItem[i].Coordinates.x < 15 && CellItem[i].Coordinates.x >= 8) &&
                                         GetCellItem(CellItem[i].Coordinates.x + 1, CellItem[i].Coordinates.y).CellDeactived))
                                {
                                    GetCellItem(CellItem[i].Coordinates.x, CellItem[i].Coordinates.y).DeActiveCell();
                                    break;
                                }
                            }
                        }
                    }
                    break;
                 // Level 8 leaves the board unchanged, like any level not listed.
                 case 8:
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Level Core
        /// <summary>
        /// CellItem must already be filled, since its length sizes both state arrays.
        /// </summary>
        void Awake()
        {
            ArrCurrentState = new bool[CellItem.Length];
            ArrCellItem = new int[CellItem.Length];
            cellBackground = new int[] { 0, 1, 2, 3, 4, 5 };
        }

        void Start()
        {
            // Because the delegate is static, this subscription is shared by every ItemPanel and
            // remains after this object is gone.
            HandleSelectItemCompleted += HandleMatchItems;
        }

        /// <summary>
        /// The order matters. Reset marks every cell as remaining, SetRandomCell deals items into
        /// all of them and checks the board, and then one background is applied. Passing true keeps
        /// OnGetMatchInfo silent until the first successful match.
        /// </summary>
        public void LoadNewLevel(bool isFirstInit = false)
        {
            firstInitCell = isFirstInit;
            Reset();
            SetRandomCell();
            SetRandomCellBackground();
        }

        /// <summary>
        /// Restores a saved board from arrays parallel to CellItem, in the layout OnGetMatchInfo
        /// sends; both arrays must be at least CellItem.Length long. Reset reactivates every cell
        /// first, so only cells false in arrState end up deactivated. CheckCellsRemain then sets
        /// the hint and may reshuffle if no pair can be joined.
        /// </summary>
        public void ResumeLevel(bool[] arrState, int[] arrItem)
        {
            Reset();
            for (int i = 0; i < CellItem.Length; i++)
            {
                if (!arrState[i])
                {
                    CellItem[i].DeActiveCell();
                }
                CellItem[i].UpdateSprite(arrItem[i]);
            }
            SetRandomCellBackground();
            CheckCellsRemain();
        }

        /// <summary>
        /// Hands the pack id to every cell, then rolls a new board background.
        /// </summary>
        public void HandleChangeIconPack(int idPack)
        {
            idCurrentPack = idPack;
            foreach (var t in CellItem)
            {
                t.HandleChangeIconPack(idPack);
            }
            SetRandomCellBackground();
        }

        /// <summary>
        /// Picks one random id from cellBackground and applies it to every cell, so the whole board
        /// shares one background.
        /// </summary>
        void SetRandomCellBackground()
        {
            int t = cellBackground.GetRandomElement();
            for (int i = 0; i < CellItem.Length; i++)
            {
                CellItem[i].SetBackground(t);
            }
        }

        /// <summary>
        /// Picks a random item id and retries recursively while that id already appears in
        /// itemInitialized as often as allowed: 3 times when countRemainCell is at least twice the
        /// sprite count, otherwise 2. Example: with 20 sprites and 144 cells, 144 &gt;= 40, so an
        /// id used 3 times is rejected; with its mirror in the second half, it shows at most 6
        /// times. The id range comes from CellItem[0].CurrentSprsItem.
        /// </summary>
        public void InitCellItem(int indexCell)
        {
            var idRand = UnityEngine.Random.Range(0, CellItem[0].CurrentSprsItem.Length);
            var timesUsed = 0;
            for (int i = 0; i < itemInitialized.Count; i++)
            {
                if (idRand == itemInitialized[i]) timesUsed++;
            }

            if (timesUsed >= ((countRemainCell >= CellItem[0].CurrentSprsItem.Length * 2) ? 3 : 2))
            {
                InitCellItem(indexCell);
            }
            else
            {
                CellItem[indexCell].CellDeactived = false;
                CellItem[indexCell].UpdateSprite(idRand);
                itemInitialized.Add(idRand);
            }
        }

        /// <summary>
        /// Deals ids by difficulty and list size. Easy or fewer than 15 cells gives plain random
        /// ids; Medium or fewer than 25 uses InitCellItem(int) with its repeat cap; otherwise
        /// Difficult gives ids round robin. Every id is also appended to itemInitialized, so the
        /// second half can mirror it.
        /// </summary>
        public void InitCellItem(List<int> listCell)
        {
            int idItem = 0;
            int availableItem = CellItem[0].CurrentSprsItem.Length;

            if (MainGameController.Instance.DLevel == DifficultyLevel.Easy || listCell.Count < 15)
            {
                for (int i = 0; i < listCell.Count; i++)
                {
                    int idRand = UnityEngine.Random.Range(0, availableItem);
                    CellItem[listCell[i]].CellDeactived = false;
                    CellItem[listCell[i]].UpdateSprite(idRand);
                    itemInitialized.Add(idRand);
                }
            }
            else if (MainGameController.Instance.DLevel == DifficultyLevel.Medium || listCell.Count < 25)
            {
                for (int i = 0; i < listCell.Count; i++)
                {
                    InitCellItem(listCell[i]);
                }
            }
            else if (MainGameController.Instance.DLevel == DifficultyLevel.Difficult)
            {
                // Reached only with 25 or more cells, since a shorter list already took an earlier
                // branch. Example: with 5 sprites, the ids run 0,1,2,3,4,0,1 and so on.
                for (int i = 0; i < listCell.Count; i++)
                {
                    CellItem[listCell[i]].CellDeactived = false;
                    CellItem[listCell[i]].UpdateSprite(idItem);
                    itemInitialized.Add(idItem);
                    idItem = (idItem + 1) % availableItem;
                }
            }
        }

        /// <summary>
        /// Deals items into the cells in ListCellRemain. It shuffles them, gives fresh ids to the
        /// first half and copies those ids into the second half, so each id occurs an even number
        /// of times. It ends with CheckCellsRemain, which calls this method again while no pair can
        /// be joined and turns remain.
        /// </summary>
        void SetRandomCell()
        {
            if (itemInitialized.Count > 0)
            {
                itemInitialized.Clear();
            }
            itemInitialized = new List<int>();

            if (ListCellCellRandom1.Count > 0)
            {
                ListCellCellRandom1.Clear();
            }
            ListCellCellRandom1 = new List<int>();

            if (ListCellCellRandom2.Count > 0)
            {
                ListCellCellRandom2.Clear();
            }
            ListCellCellRandom2 = new List<int>();

            // After Reset this holds every cell; when called from CheckCellsRemain it holds only
            // the active cells.
            int[] arrListCell = ListCellRemain.ToArray();

            arrListCell.Shuffle();

            // Example: 10 remaining cells puts shuffled positions 0 to 4 in the first half and 5
            // to 9 in the second.
            for (int i = 0; i < (arrListCell.Length / 2); i++)
            {
                ListCellCellRandom1.Add(arrListCell[i]);
            }

            InitCellItem(ListCellCellRandom1);

            for (int i = (arrListCell.Length / 2); i < arrListCell.Length; i++)
            {
                ListCellCellRandom2.Add(arrListCell[i]);
            }

            // The second-half cell i takes itemInitialized[i], the id dealt to the first-half cell
            // i. The shuffle already randomised which cells form each pair.
            for (int i = 0; i < ListCellCellRandom2.Count; i++)
            {
                CellItem[ListCellCellRandom2[i]].CellDeactived = false;
                CellItem[ListCellCellRandom2[i]].UpdateSprite(itemInitialized[i]);
            }

            CheckCellsRemain();
        }

        /// <summary>
        /// Renumbers and resets every cell, marks all of them remaining and then computes the
        /// lanes. The row step is the vertical distance between cell 0 and cell WIDTH, the first
        /// cell of the next row, and the column step is the distance between cells 0 and 1.
        /// Example: cell 0 at y = 4 and cell WIDTH at y = 3.4 give a step of 0.6, so Top_Line is
        /// 4.6.
        /// </summary>
        void Reset()
        {
            isChanging = false;

            ListCellRemain = new List<int>();
            for (int i = 0; i < CellItem.Length; i++)
            {
                CellItem[i].CellIndex = i;
                CellItem[i].CoordinatesCell();
                CellItem[i].ResetCell();
                ListCellRemain.Add(i);

                ArrCurrentState[i] = true;
                // ItemIndex is read after ResetCell, so the arrays reflect the reset cells.
                ArrCellItem[i] = CellItem[i].ItemIndex;
            }
            countRemainCell = CellItem.Length;

            Top_Line = CellItem[0].transform.position.y + System.Math.Abs(CellItem[0].transform.position.y - CellItem[GameConfigs.WIDTH].transform.position.y);
            Btm_Line = CellItem[CellItem.Length - 1].transform.position.y - System.Math.Abs(CellItem[0].transform.position.y - CellItem[GameConfigs.WIDTH].transform.position.y);
            Left_Line = CellItem[0].transform.position.x - System.Math.Abs(CellItem[0].transform.position.x - CellItem[1].transform.position.x);
            // Right_Line is one column step beyond cell 15, the last cell of row 0.
            Right_Line = CellItem[15].transform.position.x + System.Math.Abs(CellItem[0].transform.position.x - CellItem[1].transform.position.x);
        }

        void HandleMatchItems()
        {
           // Running as a coroutine lets the line stay on screen for a while before the cells are
           // removed.
           StartCoroutine(MatchItems());
        }

        /// <summary>
        /// Needs at least two entries in ListCellSelected. Sorting puts the lower index first, so
        /// cell1 is in the smaller row, or further left in a shared row. The path test runs before
        /// the item comparison, and a path it finds adds its turn points between the two positions.
        /// </summary>
        IEnumerator MatchItems()
        {
            ListCellSelected.Sort();
            CellPanel cell1 = CellItem[ListCellSelected[0]];
            CellPanel cell2 = CellItem[ListCellSelected[1]];

            posItemDraw.Clear();
            posItemDraw.Add(cell1.transform.position);
            posItemDraw.Add(cell2.transform.position);

            if (HandleMatchLine(cell1.Coordinates, cell2.Coordinates) && cell1.ItemIndex == cell2.ItemIndex)
            {
                StartCoroutine(lineController.DrawLine(posItemDraw.ToArray()));
                SoundManager.Instance.PlaySfx(GameConfigs.SFX_CORRECT);
                // Both cells stay active while the line is visible for TIME_SHOW_LINE.
                yield return new WaitForSeconds(GameConfigs.TIME_SHOW_LINE);

                cell1.DeActiveCell();
                cell2.DeActiveCell();
                countRemainCell -= 2;

                // Each removed cell triggers its own slide, cell1 first. Cells never change
                // position, only content, so cell2's Coordinates stay valid after the first slide.
                ReArrangeAsCurrentLevel(cell1);
                ReArrangeAsCurrentLevel(cell2);

                ListCellSelected.Clear();
                // Clearing this lets the following CheckCellsRemain, and every later one, raise
                // OnGetMatchInfo.
                firstInitCell = false;
                OnMatchItemsCorrected();
                // May end the level, reshuffle the board, or report that no move is left.
                CheckCellsRemain();
            }
            else
            {
                SoundManager.Instance.PlaySfx(GameConfigs.SFX_INCORRECT);
                // A mismatch waits one frame and then drops the selection without changing any
                // cell.
                yield return new WaitForEndOfFrame();
                ListCellSelected.Clear();
            }
            // Both outcomes reset the visual state of every active cell and clear the hint flag.
            ResetRemainCell();
            if (isShowingHint)
            {
                isShowingHint = false;
            }
        }

        #region Hints
        /// <summary>
        /// Plays the stored hint pair automatically. It shows the hint, waits 0.1 s, adds both hint
        /// indices to the selection and fires the same event a user selection would. The event
        /// fires only when the selection then holds exactly two indices, so an existing partial
        /// selection blocks it.
        /// </summary>
        IEnumerator TestHint()
        {
            Debug.LogWarning("TESTING HINT");
            if (ListCellRemain.Count >= 2 && (MainGameController.Instance.RemainTurn >= 0))
            {
                ShowHint();
                yield return new WaitForSeconds(.1f);
                for (int i = 0; i < HintItems.Length; i++)
                {
                    ListCellSelected.Add(HintItems[i].CellIndex);
                }
                if (ListCellSelected.Count == 2)
                {
                    HandleSelectItemCompleted.Invoke();
                }
            }
        }

        /// <summary>
        /// Turns off hint display on every cell first, so only the pair stored by the last
        /// successful CheckCellsRemain is highlighted.
        /// </summary>
        public void ShowHint()
        {
            isShowingHint = true;
            for (int i = 0; i < CellItem.Length; i++)
            {
                CellItem[i].TurnOffHint();
            }
            for (int i = 0; i < HintItems.Length; i++)
            {
                HintItems[i].ShowHint();
            }
        }
        #endregion

        /// <summary>
        /// Deactivated cells are skipped and keep their state.
        /// </summary>
        void ResetRemainCell()
        {
            for (int i = 0; i < CellItem.Length; i++)
            {
                if (!CellItem[i].CellDeactived)
                {
                    CellItem[i].ResetCell();
                }
            }
        }
        #endregion

        #region Check Exist Each Other
        /// <summary>
        ///Dieu kien dung khi khong con 2 phan tu nao co the ket noi voi nhau hoac khong con hoac con duy nhat 1 phan tu
        /// </summary>
        public void CheckCellsRemain()
        {
            // Rebuilds ListCellRemain and both state arrays, then tests every pair of active cells
            // in index order until one has a joinable path and equal items; that pair becomes
            // HintItems. The worst case is n(n-1)/2 tests, for example 1176 for 49 active cells.
            // isLoop stays true while no pair has been found.
            bool isLoop = true;
            ListCellRemain.Clear();
            for (int i = 0; i < CellItem.Length; i++)
            {
                if (!CellItem[i].CellDeactived)
                {
                    ListCellRemain.Add(CellItem[i].CellIndex);
                }

                ArrCurrentState[i] = !CellItem[i].CellDeactived;
                ArrCellItem[i] = CellItem[i].ItemIndex;
            }
            if (!firstInitCell)
            {
                OnGetMatchInfo(ArrCurrentState, ArrCellItem);
            }
            // With fewer than two cells the search is skipped, so HintItems keeps the previous
            // pair.
            if (ListCellRemain.Count < 2)
            {
                OnEndLevel();
                return;
            }

            CellPanel cell1, cell2;
            for (int i = 0; i < ListCellRemain.Count - 1; i++)
            {
                for (int j = i + 1; j < ListCellRemain.Count; j++)
                {
                    cell1 = CellItem[ListCellRemain[i]];
                    cell2 = CellItem[ListCellRemain[j]];

                    // The path is reset for each pair, because HandleMatchLine_3 reads its first
                    // two points as the pair's positions and successful tests insert turn points.
                    posItemDraw.Clear();
                    posItemDraw.Add(cell1.transform.position);
                    posItemDraw.Add(cell2.transform.position);

                    if (HandleMatchLine(cell1.Coordinates, cell2.Coordinates, false) && cell1.ItemIndex == cell2.ItemIndex)
                    {
                        isLoop = false;

                        HintItems = new CellPanel[2];
                        HintItems[0] = cell1;
                        HintItems[1] = cell2;

                        break;
                    }
                }
                if (!isLoop) 
                {
                    // isChanging means this board came from a reshuffle in an earlier call; the
                    // first reshuffled board with a move reports it through OnChangeItems(false).
                    if (isChanging)
                    {
                        isChanging = false;
                        OnChangeItems(false);
                    }
                    break; 
                }
            }
            // When no pair is found and turns remain, the remaining cells are dealt again, and
            // SetRandomCell calls back into this method. At exactly zero turns the stuck board is
            // reported, and a negative RemainTurn does neither.
            if (isLoop && MainGameController.Instance.RemainTurn > 0)
            {
                isChanging = true;
                SetRandomCell();
            }
            else if(isLoop && MainGameController.Instance.RemainTurn == 0)
            {
                OnChangeItems(true);
            }
        }

        /// <summary>
        ///Dieu kien dung khi khong con 2 phan tu nao co the ket noi voi nhau hoac khong con hoac con duy nhat 1 phan tu
        /// </summary>
        void TestingCheckCellsRemain()
        {
            // Runs the same pair search as CheckCellsRemain but raises no events, sets no hint and
            // never reshuffles. It only rebuilds ListCellRemain and overwrites posItemDraw.
            bool isLoop = true;
            ListCellRemain.Clear();
            for (int i = 0; i < CellItem.Length; i++)
            {
                if (!CellItem[i].CellDeactived)
                {
                    ListCellRemain.Add(CellItem[i].CellIndex);
                }
            }

            CellPanel cell1, cell2;
            for (int i = 0; i < ListCellRemain.Count - 1; i++)
            {
                for (int j = i + 1; j < ListCellRemain.Count; j++)
                {
                    cell1 = CellItem[ListCellRemain[i]];
                    cell2 = CellItem[ListCellRemain[j]];

                    posItemDraw.Clear();
                    posItemDraw.Add(cell1.transform.position);
                    posItemDraw.Add(cell2.transform.position);

                    if (HandleMatchLine(cell1.Coordinates, cell2.Coordinates, false) && cell1.ItemIndex == cell2.ItemIndex)
                    {
                        isLoop = false;

                        break;
                    }
                }
                if (!isLoop) break;
            }
        }
        #endregion

        #region Handle Match Line
        /// <summary>
        /// Tries a straight line, then one turn, then two turns or an outside lane. The first
        /// success wins, and only successful tests add turn points to posItemDraw.
        /// </summary>
        bool HandleMatchLine(Vector2 cell1, Vector2 cell2, bool isDraw = true)
        {
            if (HandleMatchLine_1(cell1, cell2, isDraw) ||
               HandleMatchLine_2(cell1, cell2, isDraw) ||
               HandleMatchLine_3(cell1, cell2, isDraw))
            {
                return true;
            }
            return false;
        }

        bool HandleMatchLine_1(Vector2 cell1, Vector2 cell2, bool isDraw = true)
        {
            // Adjacent cells always join. Otherwise cells sharing a column or row join when every
            // cell strictly between them is deactivated; the endpoints themselves are not checked.
            // Example: (3,2) and (3,6) need rows 3, 4 and 5 of column 3 to be empty.
            if ((cell1.x == cell2.x && Math.Abs(cell1.y - cell2.y) == 1) || (cell1.y == cell2.y && Math.Abs(cell1.x - cell2.x) == 1)) return true;
            if (cell1.x == cell2.x)
            {
                var minY = (int)((cell1.y < cell2.y) ? cell1.y : cell2.y);
                var maxY = (int)((minY == (int)cell1.y) ? cell2.y : cell1.y);

                for (int i = minY + 1; i < maxY; i++)
                {
                    int idIndex = GetCellIndex((int)cell1.x, i);
                    if (!CellItem[idIndex].CellDeactived)
                    {
                        return false;
                    }
                }
                return true;
            }

            if (cell1.y == cell2.y)
            {
                var minX = (int)((cell1.x < cell2.x) ? cell1.x : cell2.x);
                var maxX = (int)((minX == (int)cell1.x) ? cell2.x : cell1.x);
                for (int i = minX + 1; i < maxX; i++)
                {
                    // Same row-major formula as GetCellIndex.
                    int idIndex = i + (int)cell1.y * GameConfigs.WIDTH;
                    if (!CellItem[idIndex].CellDeactived)
                    {
                        return false;
                    }
                }
                return true;
            }
            // Cells that share neither a row nor a column cannot join in one straight segment.
            return false;
        }

        /// <summary>
        /// Tests the two corners of the rectangle spanned by the cells. A corner must be empty and
        /// reach both cells in a straight line. Example: (2,1) and (5,4) have corners (2,4) and
        /// (5,1); for (2,4), column 2 must be clear between rows 1 and 4 and row 4 clear between
        /// columns 2 and 5. The corner is inserted before the last point.
        /// </summary>
        bool HandleMatchLine_2(Vector2 cell1, Vector2 cell2, bool isDraw = true)
        {
            Vector2 tempCell1 = new Vector2(cell1.x, cell2.y);
            Vector2 tempCell2 = new Vector2(cell2.x, cell1.y);

            int idTemp1 = (int)tempCell1.x + (int)tempCell1.y * GameConfigs.WIDTH;
            int idTemp2 = (int)tempCell2.x + (int)tempCell2.y * GameConfigs.WIDTH;

            if (CellItem[idTemp1].CellDeactived && HandleMatchLine_1(tempCell1, cell1, isDraw) && HandleMatchLine_1(tempCell1, cell2, isDraw))
            {
                posItemDraw.Insert(posItemDraw.Count - 1, CellItem[idTemp1].transform.position);
                return true;
            }
            if (CellItem[idTemp2].CellDeactived && HandleMatchLine_1(tempCell2, cell1, isDraw) && HandleMatchLine_1(tempCell2, cell2, isDraw))
            {
                posItemDraw.Insert(posItemDraw.Count - 1, CellItem[idTemp2].transform.position);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks for an empty cell t that lines up straight with one endpoint and reaches the other
        /// with one turn. It tries the border shortcut first, then the rectangle between the cells,
        /// then columns and rows beyond it with the nearer side first, and finally the outside
        /// lanes. t is inserted next to the endpoint it lines up with.
        /// </summary>
        bool HandleMatchLine_3(Vector2 cell1, Vector2 cell2, bool isDraw = true)
        {
            // Two cells on the same outer column or row always join through the lane beyond it,
            // whatever lies between them. Trace for column 0: [p1, p2] becomes [p1, (Left_Line,
            // p1.y), (Left_Line, p2.y), p2].
            if (cell1.x == cell2.x && cell1.x == 0)
            {
                posItemDraw.Insert(1, new Vector3(Left_Line, posItemDraw[0].y, posItemDraw[0].z));
                posItemDraw.Insert(2, new Vector3(posItemDraw[1].x, posItemDraw[2].y, posItemDraw[2].z));
                return true;
            }
            if (cell1.x == cell2.x && cell1.x == 15)
            {
                posItemDraw.Insert(1, new Vector3(Right_Line, posItemDraw[0].y, posItemDraw[0].z));
                posItemDraw.Insert(2, new Vector3(posItemDraw[1].x, posItemDraw[2].y, posItemDraw[2].z));
                return true;
            }
            if (cell1.y == cell2.y && cell1.y == 0)
            {
                posItemDraw.Insert(1, new Vector3(posItemDraw[0].x, Top_Line, posItemDraw[0].z));
                posItemDraw.Insert(2, new Vector3(posItemDraw[2].x, posItemDraw[1].y, posItemDraw[2].z));
                return true;
            }
            if (cell1.y == cell2.y && cell1.y == 8)
            {
                posItemDraw.Insert(1, new Vector3(posItemDraw[0].x, Btm_Line, posItemDraw[0].z));
                posItemDraw.Insert(2, new Vector3(posItemDraw[2].x, posItemDraw[1].y, posItemDraw[2].z));
                return true;
            }

            // Bounds of the rectangle spanned by the two cells, which the scans below start from.
            var minY = (int)((cell1.y < cell2.y) ? cell1.y : cell2.y);
            var maxY = (int)((minY == (int)cell1.y) ? cell2.y : cell1.y);
            var minX = (int)((cell1.x < cell2.x) ? cell1.x : cell2.x);
            var maxX = (int)((minX == (int)cell1.x) ? cell2.x : cell1.x);

            // Scans columns minX to maxX - 1 across every row from minY to maxY inclusive.
            for (int i = minX; i < maxX; i++)
            {
                for (int j = minY; j <= maxY; j++)
                {
                    Vector2 tempCell = new Vector2(i, j);
                    int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                    if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                    {
                        // The corner from HandleMatchLine_2 was already placed before the last
                        // point, so inserting t at 1 gives [p1, t, corner, p2].
                        posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                        return true;
                    }
                    if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                    {
                        // Here the corner sits next to p1, and t goes before p2, giving [p1,
                        // corner, t, p2].
                        posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                        return true;
                    }
                }
            }

            #region Right - Left
            // Nothing has been inserted yet, so posItemDraw[1] is still the second cell. The left
            // side counts as nearer when the summed horizontal distance of both cells to Left_Line
            // is no greater than to Right_Line, so ties go left. The nearer direction is scanned
            // first from minX outward, then the other direction.
            if (Math.Abs(Left_Line - posItemDraw[0].x) + Math.Abs(Left_Line - posItemDraw[1].x) <=
                Math.Abs(Right_Line - posItemDraw[0].x) + Math.Abs(Right_Line - posItemDraw[1].x))
            {

                for (int i = minX; i >= 0; i--)
                {
                    for (int j = minY; j <= maxY; j++)
                    {
                        Vector2 tempCell = new Vector2(i, j);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
                for (int i = minX; i < GameConfigs.WIDTH; i++)
                {
                    for (int j = minY; j <= maxY; j++)
                    {
                        Vector2 tempCell = new Vector2(i, j);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
            }
            else
            {
                for (int i = minX; i < GameConfigs.WIDTH; i++)
                {
                    for (int j = minY; j <= maxY; j++)
                    {
                        Vector2 tempCell = new Vector2(i, j);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
                for (int i = minX; i >= 0; i--)
                {
                    for (int j = minY; j <= maxY; j++)
                    {
                        Vector2 tempCell = new Vector2(i, j);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
            }
            #endregion

            #region Down - Up
            // Scans rows minY to maxY - 1 across every column from minX to maxX inclusive.
            for (int i = minY; i < maxY; i++)
            {
                for (int j = minX; j <= maxX; j++)
                {
                    Vector2 tempCell = new Vector2(j, i);
                    int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                    if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                    {
                        posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                        return true;
                    }
                    if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                    {
                        posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                        return true;
                    }
                }
            }

            // The same nearer-side rule applies vertically, with ties going to the top. Upward
            // scans run from minY to row 0, and downward scans from maxY to the last row.
            if (Math.Abs(Top_Line - posItemDraw[0].y) + Math.Abs(Top_Line - posItemDraw[1].y) <=
                Math.Abs(Btm_Line - posItemDraw[0].y) + Math.Abs(Btm_Line - posItemDraw[1].y))
            {

                for (int i = minY; i >= 0; i--)
                {
                    for (int j = minX; j <= maxX; j++)
                    {
                        Vector2 tempCell = new Vector2(j, i);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
                for (int i = maxY; i < GameConfigs.HEIGHT; i++)
                {
                    for (int j = minX; j <= maxX; j++)
                    {
                        Vector2 tempCell = new Vector2(j, i);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
            }
            else
            {
                for (int i = maxY; i < GameConfigs.HEIGHT; i++)
                {
                    for (int j = minX; j <= maxX; j++)
                    {
                        Vector2 tempCell = new Vector2(j, i);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
                for (int i = minY; i >= 0; i--)
                {
                    for (int j = minX; j <= maxX; j++)
                    {
                        Vector2 tempCell = new Vector2(j, i);
                        int tempIndex = (int)tempCell.x + (int)tempCell.y * GameConfigs.WIDTH;

                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell1, isDraw) && HandleMatchLine_2(tempCell, cell2, isDraw))
                        {
                            posItemDraw.Insert(1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                        if (CellItem[tempIndex].CellDeactived && HandleMatchLine_1(tempCell, cell2, isDraw) && HandleMatchLine_2(tempCell, cell1, isDraw))
                        {
                            posItemDraw.Insert(posItemDraw.Count - 1, CellItem[tempIndex].transform.position);
                            return true;
                        }
                    }
                }
            }
            #endregion


            // As a last resort, both cells join along an outside lane when their rows are clear to
            // the same side edge. cell1 in columns 0 to 7 tries the left lane first, otherwise the
            // right, and the path has the same shape as the border shortcut.
            if (cell1.x < 8)
            {
                if (BlankRow(cell1, true) && BlankRow(cell2, true))
                {
                    posItemDraw.Insert(1, new Vector3(Left_Line, posItemDraw[0].y, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[1].x, posItemDraw[2].y, posItemDraw[2].z));
                    return true;
                }
                if (BlankRow(cell1, false) && BlankRow(cell2, false))
                {
                    posItemDraw.Insert(1, new Vector3(Right_Line, posItemDraw[0].y, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[1].x, posItemDraw[2].y, posItemDraw[2].z));
                    return true;
                }
            }
            else
            {
                if (BlankRow(cell1, false) && BlankRow(cell2, false))
                {
                    posItemDraw.Insert(1, new Vector3(Right_Line, posItemDraw[0].y, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[1].x, posItemDraw[2].y, posItemDraw[2].z));
                    return true;
                }
                if (BlankRow(cell1, true) && BlankRow(cell2, true))
                {
                    posItemDraw.Insert(1, new Vector3(Left_Line, posItemDraw[0].y, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[1].x, posItemDraw[2].y, posItemDraw[2].z));
                    return true;
                }
            }

            // The same last resort is applied vertically: cell1 in rows 0 to 3 tries the top lane
            // first, otherwise the bottom.
            if (cell1.y < 4)
            {
                if (BlankColumn(cell1, true) && BlankColumn(cell2, true))
                {
                    posItemDraw.Insert(1, new Vector3(posItemDraw[0].x, Top_Line, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[2].x, posItemDraw[1].y, posItemDraw[2].z));
                    return true;
                }
                if (BlankColumn(cell1, false) && BlankColumn(cell2, false))
                {
                    posItemDraw.Insert(1, new Vector3(posItemDraw[0].x, Btm_Line, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[2].x, posItemDraw[1].y, posItemDraw[2].z));
                    return true;
                }
            }
            else
            {
                if (BlankColumn(cell1, false) && BlankColumn(cell2, false))
                {
                    posItemDraw.Insert(1, new Vector3(posItemDraw[0].x, Btm_Line, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[2].x, posItemDraw[1].y, posItemDraw[2].z));
                    return true;
                }
                if (BlankColumn(cell1, true) && BlankColumn(cell2, true))
                {
                    posItemDraw.Insert(1, new Vector3(posItemDraw[0].x, Top_Line, posItemDraw[0].z));
                    posItemDraw.Insert(2, new Vector3(posItemDraw[2].x, posItemDraw[1].y, posItemDraw[2].z));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when every cell between this cell and the chosen edge of its row is deactivated;
        /// column 0 going left and column 15 going right pass at once. Example: (3,2) going left
        /// checks (0,2), (1,2) and (2,2).
        /// </summary>
        bool BlankRow(Vector2 cell, bool left)
        {
            if (left)
            {
                if (cell.x == 0)
                {
                    return true;
                }
                for (int i = 0; i < cell.x; i++)
                {
                    int tempIndex = i + (int)cell.y * GameConfigs.WIDTH;
                    if (!CellItem[tempIndex].CellDeactived)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (cell.x == 15)
                {
                    return true;
                }
                for (int i = (int)cell.x + 1; i < GameConfigs.WIDTH; i++)
                {
                    int tempIndex = i + (int)cell.y * GameConfigs.WIDTH;
                    if (!CellItem[tempIndex].CellDeactived)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when every cell between this cell and the chosen edge of its column is deactivated;
        /// up means toward row 0. Row 0 going up and row 8 going down pass at once.
        /// </summary>
        bool BlankColumn(Vector2 cell, bool up)
        {
            if (up)
            {
                if (cell.y  == 0)
                {
                    return true;
                }
                for (int i = 0; i < cell.y; i++)
                {
                    int tempIndex = (int)cell.x + i * GameConfigs.WIDTH;
                    if (!CellItem[tempIndex].CellDeactived)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (cell.y == 8)
                {
                    return true;
                }
                for (int i = (int)cell.y + 1; i < GameConfigs.HEIGHT; i++)
                {
                    int tempIndex = (int)cell.x + i * GameConfigs.WIDTH;
                    if (!CellItem[tempIndex].CellDeactived)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        #region Support Methods
        /// <summary>
        /// Returns a new array of world positions in CellItem order.
        /// </summary>
        public Vector3[] GetCellPosition()
        {
            Vector3[] temp = new Vector3[CellItem.Length];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = CellItem[i].transform.position;
            }
            return temp;
        }

        /// <summary>
        /// Row-major index: x = 3, y = 2 gives 3 + 2 * WIDTH.
        /// </summary>
        int GetCellIndex(int x, int y)
        {
            return x + y * GameConfigs.WIDTH;
        }

        int GetCellIndex(float x, float y)
        {
            // Sums the floats before truncating, so the cast applies once to the whole index.
            return (int)(x + y * GameConfigs.WIDTH);
        }

        /// <summary>
        /// Callers must keep x within the row and y within the board, since only the combined index
        /// is used.
        /// </summary>
        CellPanel GetCellItem(int x, int y)
        {
            return CellItem[x + y * GameConfigs.WIDTH];
        }

        CellPanel GetCellItem(float x, float y)
        {
            return CellItem[(int)(x + y * GameConfigs.WIDTH)];
        }

        /// <summary>
        /// Copies the active flag and sprite from the cell count rows further (larger y) into this
        /// cell. The source keeps its content until the slide overwrites or deactivates it.
        /// </summary>
        void MoveUp(int count, CellPanel cell)
        {
            cell.CellDeactived = GetCellItem(cell.Coordinates.x, cell.Coordinates.y + count).CellDeactived;
            cell.UpdateSprite(GetCellItem(cell.Coordinates.x, cell.Coordinates.y + count).ItemIndex);
        }

        /// <summary>
        /// Copies state and sprite from the cell count rows back (smaller y).
        /// </summary>
        void MoveDown(int count, CellPanel cell)
        {
            cell.CellDeactived = GetCellItem(cell.Coordinates.x, cell.Coordinates.y - count).CellDeactived;
            cell.UpdateSprite(GetCellItem(cell.Coordinates.x, cell.Coordinates.y - count).ItemIndex);
        }

        /// <summary>
        /// Copies state and sprite from the cell count columns to the right (larger x).
        /// </summary>
        void MoveLeft(int count, CellPanel cell)
        {
            cell.CellDeactived = GetCellItem(cell.Coordinates.x + count, cell.Coordinates.y).CellDeactived;
            cell.UpdateSprite(GetCellItem(cell.Coordinates.x + count, cell.Coordinates.y).ItemIndex);
        }

        /// <summary>
        /// Copies state and sprite from the cell count columns to the left (smaller x).
        /// </summary>
        void MoveRight(int count, CellPanel cell)
        {
            cell.CellDeactived = GetCellItem(cell.Coordinates.x - count, cell.Coordinates.y).CellDeactived;
            cell.UpdateSprite(GetCellItem(cell.Coordinates.x - count, cell.Coordinates.y).ItemIndex);
        }
        #endregion
    }
}
