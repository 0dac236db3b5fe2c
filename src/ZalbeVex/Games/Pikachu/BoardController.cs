/*
 * Declares shared enums for play mode, for difficulty level with explicit numeric values, and for
 * cell type.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ZalbeVex.Games.Pikachu
{
    public enum Mode
    {
        Classic = 0,
        Endless
    };

    public enum DifficultyLevel
    {
        Easy = 3,
        Medium = 2,
        Difficult = 1
    };

    public enum CellType
    {
        Normal = 0,
        Static
    };
}
