// Stand-in for UnityEngine.Transform (Unity engine): the object tree (parent, children, sibling order)
// with local position/rotation/scale and the world values computed through the parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        private Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        private Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        // ---------------------------------------------------------------- hierarchy
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.m_Destroyed) p = null;
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform t = p; (object)t != null; t = t.m_Parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Can't set a Transform's parent to itself or a child."); return; }

            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            int oldSceneHandle = root.m_GameObject.m_SceneHandle;
            if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this);
            else
            {
                m_GameObject.m_SceneHandle = oldSceneHandle;
                m_GameObject.m_DontDestroyOnLoad = oldSceneHandle == SceneManagement.SceneManager.DontDestroyOnLoadHandle;
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = (object)p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                // The kept scale is found by dividing per axis, ignoring rotation, so it matches
                // Unity only when the parent's scale is uniform or its rotation keeps the axes
                // aligned. A parent axis of zero gives 0 on that axis here.
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
           
            EngineLoop.RefreshActivation(m_GameObject);
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true);
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_Children)
                    if (c.m_GameObject.name == part) { next = c; break; }
                if ((object)next == null) return null;
                cur = next;
            }
            return cur;
        }

        public int GetSiblingIndex()
        {
            return (object)m_Parent == null ? EngineLoop.RootIndex(m_GameObject) : m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root Transform is left where it is, since the call returns at once, and so are
            // SetAsFirstSibling and SetAsLastSibling on a root. Unity reorders root GameObjects
            // within their scene.
            if ((object)m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        // ---------------------------------------------------------------- local values
        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = QMath.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        // ---------------------------------------------------------------- world values
        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : QMath.Mul(m_Parent.rotation, m_LocalRotation); }
            set { localRotation = (object)m_Parent == null ? value : QMath.Mul(QMath.Inverse(m_Parent.rotation), value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                // The value is the per-axis product of local scales up the parent chain, with
                // rotations ignored, whereas Unity derives it from the world matrix. For example,
                // a child turned 90° about Y under a parent scaled (2,1,1) gets (2,1,1) here but
                // about (1,1,2) in Unity.
                if ((object)m_Parent == null) return m_LocalScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public Vector3 forward
        {
            get { return QMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return QMath.Rotate(rotation, new Vector3(1f, 0f, 0f)); }
            set { rotation = QMath.FromToRotation(new Vector3(1f, 0f, 0f), value); }
        }

        public Vector3 up
        {
            get { return QMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); }
            set { rotation = QMath.FromToRotation(new Vector3(0f, 1f, 0f), value); }
        }

        // ---------------------------------------------------------------- conversions
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = QMath.Rotate(m_LocalRotation, new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z));
            v = new Vector3(v.x + m_LocalPosition.x, v.y + m_LocalPosition.y, v.z + m_LocalPosition.z);
            return (object)m_Parent == null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            v = new Vector3(v.x - m_LocalPosition.x, v.y - m_LocalPosition.y, v.z - m_LocalPosition.z);
            v = QMath.Rotate(QMath.Inverse(m_LocalRotation), v);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

        public Vector3 TransformDirection(Vector3 d) { return QMath.Rotate(rotation, d); }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
        public Vector3 InverseTransformDirection(Vector3 d) { return QMath.Rotate(QMath.Inverse(rotation), d); }
        public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }

        // ---------------------------------------------------------------- motion
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            Vector3 d = relativeTo == Space.World ? translation : TransformDirection(translation);
            Vector3 p = position;
            position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if ((object)relativeTo == null) Translate(translation, Space.World);
            else
            {
                Vector3 d = relativeTo.TransformDirection(translation);
                Vector3 p = position;
                position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
            }
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = QMath.Mul(m_LocalRotation, q);
            else rotation = QMath.Mul(q, rotation);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = QMath.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = QMath.Mul(m_LocalRotation, q);
            else rotation = QMath.Mul(q, rotation);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = QMath.AngleAxis(angle, axis);
            Vector3 p = position;
            Vector3 d = QMath.Rotate(q, new Vector3(p.x - point.x, p.y - point.y, p.z - point.z));
            position = new Vector3(point.x + d.x, point.y + d.y, point.z + d.z);
            rotation = QMath.Mul(q, rotation);
        }

        public void LookAt(Transform target) { if ((object)target != null) LookAt(target.position, new Vector3(0f, 1f, 0f)); }
        public void LookAt(Transform target, Vector3 worldUp) { if ((object)target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, new Vector3(0f, 1f, 0f)); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 p = position;
            Vector3 d = new Vector3(worldPosition.x - p.x, worldPosition.y - p.y, worldPosition.z - p.z);
            if (d.x * d.x + d.y * d.y + d.z * d.z < 1e-10f) return;
            rotation = Quaternion.LookRotation(d, worldUp);
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
    }

    // quaternion helpers used by Transform, written on the raw components so that the tree does not
    // depend on more of Quaternion's surface than its fields
    internal static class QMath
    {
        public static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f) return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (n < 1e-12f) return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
        }

        public static Quaternion AngleAxis(float angleDeg, Vector3 axis)
        {
            float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (len < 1e-12f) return new Quaternion(0f, 0f, 0f, 1f);
            float half = angleDeg * (float)Math.PI / 360f;
            float s = (float)Math.Sin(half) / len;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            float fl = (float)Math.Sqrt(from.x * from.x + from.y * from.y + from.z * from.z);
            float tl = (float)Math.Sqrt(to.x * to.x + to.y * to.y + to.z * to.z);
            if (fl < 1e-12f || tl < 1e-12f) return new Quaternion(0f, 0f, 0f, 1f);
            Vector3 a = new Vector3(from.x / fl, from.y / fl, from.z / fl);
            Vector3 b = new Vector3(to.x / tl, to.y / tl, to.z / tl);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z;
            if (dot < -0.999999f)
            {
                Vector3 axis = Math.Abs(a.x) < 0.9f ? new Vector3(0f, -a.z, a.y) : new Vector3(a.z, 0f, -a.x);
                return AngleAxis(180f, axis);
            }
            Vector3 c = new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
        }
    }
}
