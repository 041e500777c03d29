// Stands in for Unity's UnityEngine.EventSystems (not the real engine): only the pointer-down interface.
namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
