// Stand-in for the Unity engine's UI graphics (Graphic, Image): nothing drawn, values kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private Material m_Material;

		public virtual Color color { get => m_Color; set => m_Color = value; }

		// Without an own material a graphic gets a blank default one.
		public virtual Material material { get => m_Material != null ? m_Material : m_Material = new Material(); set => m_Material = value; }
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
	}
}
