// Stand-in for UnityEngine.Transform: the parent/child hierarchy and a local pose with world
// position and rotation worked out through the parents.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        [System.NonSerialized] Transform parentField;
        [System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        Quaternion localRotationField = Quaternion.identity;

        /// <summary>A zero quaternion (a Quaternion field never set) counts as no rotation, as the engine takes it.</summary>
        public Quaternion localRotation
        {
            get { return localRotationField; }
            set { localRotationField = Quaternion.Dot(value, value) == 0f ? Quaternion.identity : value; }
        }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentField == null ? this : parentField.root; }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        internal List<Transform> ToList()
        {
            return children.ToList();
        }

        internal void SetParentRaw(Transform p)
        {
            if (parentField != null) parentField.children.Remove(this);
            parentField = p;
            if (p != null) p.children.Add(this);
        }

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            SetParentRaw(old.parentField);
            if (old.parentField != null)
            {
                old.parentField.children.Remove(this);
                old.parentField.children[old.parentField.children.IndexOf(old)] = this;
            }
            foreach (var c in old.children) c.parentField = this;
            children.AddRange(old.children);
        }

        internal void CopyPose(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
            var rect = this as RectTransform;
            var sourceRect = source as RectTransform;
            if (rect == null || sourceRect == null) return;
            rect.sizeDelta = sourceRect.sizeDelta;
            rect.pivot = sourceRect.pivot;
            rect.anchorMin = sourceRect.anchorMin;
            rect.anchorMax = sourceRect.anchorMax;
            rect.anchoredPosition = sourceRect.anchoredPosition;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position;
            var rot = rotation;
            SetParentRaw(p);
            if (p != null && p.gameObject.sceneHandle != gameObject.sceneHandle) gameObject.MoveToScene(p.gameObject.sceneHandle);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            EngineLoop.RefreshActivation(gameObject);
        }

        /// <summary>Moves this transform to the end of its parent's children.</summary>
        public void SetAsLastSibling()
        {
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Add(this);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>Moves this transform to the start of its parent's children.</summary>
        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public int GetSiblingIndex()
        {
            return parentField == null ? 0 : parentField.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(Mathf.Clamp(index, 0, parentField.children.Count), this);
        }

        /// <summary>Moves the transform by the translation, in its own axes.</summary>
        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public Transform Find(string path)
        {
            var parts = path.Split('/');
            Transform current = this;
            foreach (var part in parts)
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set
            {
                // The shortest turn that carries the current up onto the new one.
                var from = up.normalized;
                var to = value.normalized;
                var axis = Vector3.Cross(from, to);
                var angle = Mathf.Acos(Mathf.Clamp(Vector3.Dot(from, to), -1f, 1f)) * Mathf.Rad2Deg;
                if (axis.sqrMagnitude < 1e-12f) axis = angle > 90f ? rotation * Vector3.forward : Vector3.up;
                rotation = Quaternion.AngleAxis(angle, axis.normalized) * rotation;
            }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            return Quaternion.Inverse(rotation) * d;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }
    }
}
