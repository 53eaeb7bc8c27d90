/// <summary>
/// Enum of six settings, numbered 0 to 5 in declaration order.
/// </summary>
public enum Setting
{
    Setting1,
    Setting2,
    Setting3,
    Setting4,
    Setting5,
    Setting6
}
