using System;

namespace ZalbeVex.Games.Pikachu
{
    /// <summary>
    /// The saved game, kept in PlayerPrefs as Base64 JSON under GameConfigs.KEY_SAVE_GAME.
    /// </summary>
    [Serializable]
    public class StoreData
    {
        public bool NeedResume;
        public int Score;
        public int RemainTurn;
        public int HintQuantity;
        public DifficultyLevel DLevel = DifficultyLevel.Easy;
        public int Level = 1;
        public float Time;
        public int HintBonus;
        public int TurnBonus;
        public int[] ArrCellItem;
        public bool[] ArrCurrentState;
        public int IDIconPack;
        public bool IsEndLevel;

        /// <summary>
        /// Resets the game values to those of a new StoreData; NeedResume is left to the caller.
        /// </summary>
        public void ClearData()
        {
            Score = 0;
            RemainTurn = 0;
            HintQuantity = 0;
            DLevel = DifficultyLevel.Easy;
            Level = 1;
            Time = 0;
            HintBonus = 0;
            TurnBonus = 0;
            ArrCellItem = null;
            ArrCurrentState = null;
            IDIconPack = 0;
            IsEndLevel = false;
        }
    }
}
