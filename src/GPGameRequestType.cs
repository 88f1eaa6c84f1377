/// <summary>
/// Gift and wish request kinds, numbered from 1 so that zero matches neither.
/// </summary>
public enum GPGameRequestType
{
    TYPE_GIFT = 1,
    TYPE_WISH = 2
}
