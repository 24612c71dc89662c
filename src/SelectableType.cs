/// <summary>
/// Kinds of selectable element; only Button is declared, with the value 0.
/// </summary>
public enum SelectableType
{
    Button
}
