/*
 * Relays Unity EventSystem pointer callbacks on a UI element as static events that pass the
 * handler itself. One subscriber can therefore hear all such elements and tell them apart by
 * selectable type and object type id. Each callback is dropped while the attached Selectable is
 * not interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class PointerHandler : OverridableMonoBehaviour,
IPointerClickHandler, IPointerDownHandler, 
IPointerEnterHandler ,IPointerExitHandler, IPointerUpHandler
{
    public static event System.Action<PointerHandler> OnClick;
    public static event System.Action<PointerHandler> OnEnter;
    public static event System.Action<PointerHandler> OnDown;
    public static event System.Action<PointerHandler> OnUp;
    public static event System.Action<PointerHandler> OnExit;

    [SerializeField]
    private SelectableType _selectableType = SelectableType.Button;
    [SerializeField]
    private int _objectTypeId = 1;
    /// <summary>
    /// Filled lazily by GetSelectable, and RequireComponent makes Unity add a Selectable alongside
    /// this component.
    /// </summary>
    private Selectable _selectable;


    #region API
    public SelectableType GetSelectableType()
    {
        return _selectableType;
    }
    public Selectable GetSelectable()
    {
        if (_selectable == null)
            _selectable = GetComponent<Selectable>();

        return _selectable;
    }
    public int GetObjectTypeId()
    {
        return _objectTypeId;
    }
    #endregion

    public void OnPointerClick(PointerEventData eventData)
    {
        // If no Selectable is found the check passes and the event still fires.
        if (GetSelectable() != null && !GetSelectable().interactable)
            return;

        if (OnClick == null)
            return;

        OnClick(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GetSelectable() != null && !GetSelectable().interactable)
            return;

        if (OnDown == null)
            return;

        OnDown(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GetSelectable() != null && !GetSelectable().interactable)
            return;

        if (OnEnter == null)
            return;

        OnEnter(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (GetSelectable() != null && !GetSelectable().interactable)
            return;

        if (OnExit == null)
            return;

        OnExit(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Up and exit are gated the same way, so a control disabled mid-press gets no release
        // event.
        if (GetSelectable() != null && !GetSelectable().interactable)
            return;

        if (OnUp == null)
            return;

        OnUp(this);
    }
}
