/// <summary>
/// Empty marker attribute for classes; it carries no data.
/// </summary>
public sealed class AutoCreateAfterResourcesInitAttribute : CustomAttribute
{
}
