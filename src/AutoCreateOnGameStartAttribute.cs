/// <summary>
/// Empty class marker attribute with no data of its own.
/// </summary>
public sealed class AutoCreateOnGameStartAttribute : CustomAttribute
{
}
