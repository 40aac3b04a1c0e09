/**
 *  标记此类为controller,尽量用于常驻类controller
 */

public sealed class ControllerAttribute : CustomAttribute
{

}
