// Stand-in for Unity's LineRenderer (UnityEngine): the line's points and widths; nothing is drawn.
namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[2];
		[SerializeField] float m_StartWidth = 1f, m_EndWidth = 1f;

		public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, Mathf.Max(count, 0)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			m_Positions[index] = position;
		}
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
	}
}
