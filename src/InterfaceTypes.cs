/// <summary>
/// HUD layouts. Any means no particular layout: InterfaceChanger turns it into Classic at runtime.
/// </summary>
public enum InterfaceTypes
{
    Any,
    Classic,
    Alternative
}
