/// <summary>
/// Gender values, implicitly numbered, with Unknown as zero, the default.
/// </summary>
public enum GoogleGender
    {
        Unknown,
        Male,
        Female
    }
