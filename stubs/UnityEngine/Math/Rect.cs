// Stand-in for UnityEngine.Rect (Unity engine): 2D rectangle from x, y, width, height.
namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public override string ToString() { return Mathf.Format("F2", "(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height); }
	}
}
