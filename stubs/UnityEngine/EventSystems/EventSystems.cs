// Stand-in for UnityEngine.EventSystems: pointer handler interfaces and PointerEventData.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    /// <summary>
    /// Holds only delta here; Unity's constructor takes an EventSystem.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 delta;
    }
}
