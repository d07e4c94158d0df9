// Stand-in for the Unity engine's event system: the current EventSystem, pointer data and the pointer
// handler interfaces. No raycasting: a run lists the objects under the pointer (stand-in-only
// ObjectsUnderPointer) and calls the game's handlers itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		// Stand-in only: what a raycast from the pointer would hit, topmost first.
		public List<GameObject> ObjectsUnderPointer { get; } = new List<GameObject>();

		private void OnEnable()
		{
			if (current == null)
			{
				current = this;
			}
		}

		private void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (var hit in ObjectsUnderPointer)
			{
				if (hit != null && hit.activeInHierarchy)
				{
					raycastResults.Add(new RaycastResult { gameObject = hit });
				}
			}
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2,
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public InputButton button { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}
}
