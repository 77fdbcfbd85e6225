// Stand-in for Unity's Transform and RectTransform (only what the game calls; rotation kept simple).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position { get { return par == null ? lp : par.Point(lp); } set { lp = par == null ? value : par.InversePoint(value); } }
		public Quaternion rotation { get { return par == null ? lr : par.rotation * lr; } set { lr = par == null ? value : Inverse(par.rotation) * value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 lossyScale { get { return par == null ? ls : Mul(par.lossyScale, ls); } }
		public Transform parent { get { return par; } set { SetParent(value); } }
		public Transform root { get { return par == null ? this : par.root; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

		// Find by name or path ("a/b") among the children.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
				if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
			return t;
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			gameObject.ownScene = root.gameObject.ownScene;
			if (par != null) par.kids.Remove(this);
			par = p;
			if (p != null) p.kids.Add(this);
			if (worldPositionStays) { position = wp; rotation = wr; ls = p == null ? ws : Div(ws, p.lossyScale); }
			if (p != null && p.gameObject.asset) StandIn.MakeAsset(gameObject);
			else StandIn.WakeTree(gameObject);
		}

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		Vector3 Point(Vector3 v) { Vector3 p = lp + lr * Mul(ls, v); return par == null ? p : par.Point(p); }
		Vector3 InversePoint(Vector3 w) { return Div(Inverse(lr) * ((par == null ? w : par.InversePoint(w)) - lp), ls); }
		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// In this stub anchoredPosition is a separate stored value that never moves localPosition
		/// or position, whereas in Unity setting it moves the transform.
		/// </summary>
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		/// <summary>
		/// Unity works rect out from the anchors, the pivot and sizeDelta. This stub always uses
		/// sizeDelta as the size and centres it on the origin, as if the pivot were the middle and
		/// the anchors met at a point.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}
}
