/// <summary>
/// Singleton type that declares no members of its own.
/// </summary>
public class SealsController : Singleton<SealsController> {
}
