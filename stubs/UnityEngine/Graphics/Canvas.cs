// Stand-in for the Unity engine's Canvas and CanvasGroup: nothing drawn, values kept.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		[SerializeField] private int m_SortingLayerID;

		public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
	}

	public class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;

		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}
}
