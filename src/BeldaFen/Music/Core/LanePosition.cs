/*
 * Defines the four lanes a note can occupy.
 */
namespace BeldaFen.Music.Core
{
    /// <summary>
    /// Values run from 0 to 3 left to right, so the ordering matches screen position.
    /// </summary>
    public enum LanePosition
    {
        Left = 0,
        MiddleLeft,
        MiddleRight,
        Right
    }
}
