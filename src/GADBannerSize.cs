/// <summary>
/// Ad banner size choices numbered from 1, so an unset field, which is zero, matches no size.
/// </summary>
public enum GADBannerSize
{
    /// <B>320x50</B> Standard Banner for Phones and Tablets
    BANNER = 1,
    
    /// Screen width x 32|50|90 Smart Banner for Phones and Tablets
    SMART_BANNER,
    
    /// <B> 468x60 </B> Full Size Banner for Tablets
    FULL_BANNER,
    
    /// <B> 728x90 </B> Leaderboard for Tablets
    LEADERBOARD,
    
    /// <B> 300x250 </B> Medium Rectangle for Phones and Tablets
    MEDIUM_RECTANGLE
}
