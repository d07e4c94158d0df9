// Stand-in for TextMesh Pro's texts and font assets: texts keep their strings and colors, nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}

	public class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = "";
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected TextAlignmentOptions m_textAlignment;
		[SerializeField] protected bool m_overrideHtmlColors;
		private TMP_TextInfo _textInfo;

		public virtual string text { get => m_text; set => m_text = value; }
		public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
		public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
		public bool overrideColorTags { get => m_overrideHtmlColors; set => m_overrideHtmlColors = value; }

		// No glyphs are laid out: the text info stays empty and mesh updates do nothing.
		public TMP_TextInfo textInfo => _textInfo ??= new TMP_TextInfo();

		public void ForceMeshUpdate()
		{
		}

		public void UpdateVertexData()
		{
		}

		public float alpha
		{
			get => color.a;
			set
			{
				var c = color;
				c.a = value;
				color = c;
			}
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
		[SerializeField] private int m_SortingLayerID;

		public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
	}

	// No layout is made, so no link is ever under the pointer.
	public static class TMP_TextUtilities
	{
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
	}

	public enum TextAlignmentOptions
	{
		Left,
		Right,
	}

	public class TMP_TextInfo
	{
		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
	}

	public struct TMP_CharacterInfo
	{
		public bool isVisible;
		public int vertexIndex;
		public int materialReferenceIndex;
		public float baseLine;
	}

	public struct TMP_MeshInfo
	{
		public Vector3[] vertices;
		public Color32[] colors32;
	}

	public struct TMP_LinkInfo
	{
		public string GetLinkID() => "";
	}
}
