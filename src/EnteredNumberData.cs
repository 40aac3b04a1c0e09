/// <summary>
/// Wraps one ClickedNumberData as an entered number, and ToString formats only the wrapped data.
/// </summary>
public class EnteredNumberData
{
    public readonly ClickedNumberData Data;

    public EnteredNumberData(ClickedNumberData data)
    {
        Data = data;
    }

    public override string ToString()
    {
        return string.Format("{0}", Data);
    }
}
