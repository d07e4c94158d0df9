// Stand-in for the Unity engine's UI layout (layout groups, LayoutElement, LayoutRebuilder, CanvasScaler): values kept, no layout pass.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutGroup : UIBehaviour
	{
	}

	public class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] private int m_ConstraintCount = 2;

		public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }
	}

	public class LayoutElement : UIBehaviour
	{
		[SerializeField] private bool m_IgnoreLayout;

		public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

		public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
	}

	/// <summary>
	/// Both calls do nothing here. In Unity they mark or rebuild the layout under the given rect.
	/// </summary>
	public static class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}
}
