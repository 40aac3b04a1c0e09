/// <summary>
/// Ad reward request that sends an action name and the current level.
/// </summary>
public class Proto_AdsAwardReq : ProtoReqBase
{
    public string action;
    public int cur_level;

    public Proto_AdsAwardReq() : base()
    {
    }
}
