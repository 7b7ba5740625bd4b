// Stand-in for Unity's Transform and RectTransform: a parent/child tree with local and world
// position, rotation and scale. No layout engine: a RectTransform only keeps its sizes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // Scales are multiplied axis by axis and rotation is ignored, whereas Unity's
            // lossyScale also accounts for rotated parents.
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = Quaternion.Inverse(localRotation) * ((_parent == null ? point : _parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var p = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(scale.x, p.x), Divide(scale.y, p.y), Divide(scale.z, p.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.Propagate(gameObject, !wasActive);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Only direct children whose name matches exactly are found; Unity's Find also accepts a
        /// path such as "a/b".
        /// </summary>
        public Transform Find(string n)
        {
            foreach (var child in children)
            {
                if (child.name == n) return child;
            }
            return null;
        }

        public int GetSiblingIndex()
        {
            // A root transform always gives 0 here, while Unity gives its index among the scene's
            // root objects.
            return _parent == null ? 0 : _parent.children.IndexOf(this);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // This reads plain localPosition because there are no anchors; in Unity the anchored
            // position is measured from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
