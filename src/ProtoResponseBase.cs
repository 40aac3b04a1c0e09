/// <summary>
/// Base of every response; HttpWrapper maps status 0 to Success and anything else to OK.
/// </summary>
public class ProtoResponseBase
{
    public int status;
}
