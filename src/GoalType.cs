/// <summary>
/// Internal goal kinds; NoGoal is zero, so an unset goal means none.
/// </summary>
internal enum GoalType
{
    NoGoal = 0,
    TestGoal = 1,
}
