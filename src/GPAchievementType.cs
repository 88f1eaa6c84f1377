/// <summary>
/// Two achievement kinds, implicitly numbered: TYPE_STANDARD is 0 and TYPE_INCREMENTAL is 1.
/// </summary>
public enum GPAchievementType {
    TYPE_STANDARD,

    TYPE_INCREMENTAL
}
