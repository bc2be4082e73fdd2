/*
 * Event-system handler that receives controller hover events with their PointerEventData.
 */
using UnityEngine.EventSystems;

/// Implements Gvr controller hover
public interface IGvrPointerHoverHandler : IEventSystemHandler {
  void OnGvrPointerHover(PointerEventData eventData);
}
