/*
 * Two directions; In is 0 and the default value.
 */
namespace Provider
{
    public enum DirectionEnum
    {
        In,
        Out
    }
}
