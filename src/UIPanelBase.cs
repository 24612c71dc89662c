/// <summary>
/// A screen panel: shown and hidden whole by UIPanelController.
/// </summary>
public class UIPanelBase : OverridableMonoBehaviour
{
    public virtual void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
