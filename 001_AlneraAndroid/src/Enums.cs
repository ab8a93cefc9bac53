/*
 * Defines four swipe directions, numbered one to four, not from zero.
 */
namespace ALNERA
{
    public enum SwipeDirection
    {
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4
    }
}
