// Stand-in for TextMesh Pro's TMPro.TextMeshPro (the 3D text component): its text, vertex colour, face and
// outline colours, and the Renderer it requires. Nothing is drawn; the text is kept as set (rich-text
// tags included).
using System.Text;
using UnityEngine;

namespace TMPro
{
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMeshPro : MonoBehaviour
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected Color m_fontColor = Color.white;
		[SerializeField] protected Color32 m_faceColor = new Color32(255, 255, 255, 255);
		[SerializeField] protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);

		public string text { get { return m_text; } set { m_text = value; } }
		public void SetText(StringBuilder text) { m_text = text.ToString(); }
		public Color color { get { return m_fontColor; } set { m_fontColor = value; } }
		public Color32 faceColor { get { return m_faceColor; } set { m_faceColor = value; } }
		public Color32 outlineColor { get { return m_outlineColor; } set { m_outlineColor = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}
}
