// Stands in for UnityEngine.EventSystems: the pointer and drag handler interfaces (nothing dispatches them; the host or tests call them).
namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { }
	public interface IDragHandler : IEventSystemHandler { }
	public interface IEndDragHandler : IEventSystemHandler { }
}
