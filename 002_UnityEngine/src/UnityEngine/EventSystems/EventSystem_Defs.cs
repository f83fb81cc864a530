/*
 * Event-system vocabulary for the UI: delegates that broadcast string-typed events, filter raycast
 * hits and check input, a used/unused flag enum, one single-callback interface per pointer, drag,
 * selection or navigation event, listeners that take the broadcast signature, and enums for move
 * direction and content-size fitting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Same parameters as IUIEventListener.HandleEvent and IUIEventHandler.HandleEvent, so either
    /// method can be bound to this delegate.
    /// </summary>
    public delegate void BroadcastEventHandler(UIBehaviour sender, string type, UIEventData eventData);

    /// <summary>
    /// Unused is 0, so an empty value means unused; test Used with a bitwise check rather than
    /// equality.
    /// </summary>
    [Flags]
    public enum EventHandle
    {
        Unused = 0,
        Used = 1,
    }

    /// <summary>
    /// Returns nothing, so any filtering has to change the passed list itself.
    /// </summary>
    public delegate void FilterRaycastHandler(List<RaycastResult> list);

    public delegate void IsCanInputHandler(CheckInputInfo info);

    /// <summary>
    /// Pointer and drag callbacks take PointerEventData; select, deselect, submit, cancel and
    /// update-selected take BaseEventData; move takes AxisEventData.
    /// </summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerHoldHandler : IEventSystemHandler
    {
        void OnPointerHold(PointerEventData eventData);
    }

    public interface IPointerRepeatHandler : IEventSystemHandler
    {
        void OnPointerRepeat(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface IUIEventListener
    {
        void HandleEvent(UIBehaviour sender, string type, UIEventData eventData);
    }

    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }

    /// <summary>
    /// None comes after the four directions, so values 0 to 3 are real directions.
    /// </summary>
    public enum MoveDirection
    {
        Left = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        None = 4,
    }

    /// <summary>
    /// Both (3) equals Width | Height, and each Parent value is FromParent plus its plain value;
    /// for example, ParentHeight 6 = 4 + 2. The enum is not marked Flags.
    /// </summary>
    public enum UseContentSize : int
    {
        None = 0,       //不变化。缺省处理。可能需要将锚点设为middle_left、middle_center
        Width = 1,
        Height = 2,
        Both = 3,
        FromParent = 4,

        //自身不足容器时,以自身的size为准;自身超出容器时,以容器size为准.
        ParentWidth = 5,
        ParentHeight = 6,
        ParentBoth = 7,
    }
}
