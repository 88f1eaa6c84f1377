/// <summary>
/// A cell of a layer, or a pair of chip indexes for a link; equal when both numbers are equal.
/// </summary>
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
