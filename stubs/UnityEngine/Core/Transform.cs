// Stand-in for UnityEngine.Transform / RectTransform: a real parent/child hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform myParent;
        internal List<Transform> allChildren = new List<Transform>();

        public Vector3 localPosition { get; set; }
        Quaternion myLocalRotation = Quaternion.identity;
        public Quaternion localRotation { get { return myLocalRotation; } set { myLocalRotation = value.normalized; } }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return myParent == null ? localPosition : myParent.TransformPoint(localPosition); }
            set { localPosition = myParent == null ? value : myParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return myParent == null ? localRotation : myParent.rotation * localRotation; }
            set { localRotation = myParent == null ? value : Quaternion.Inverse(myParent.rotation) * value; }
        }
        public Vector3 lossyScale { get { return myParent == null ? localScale : Vector3.Scale(myParent.lossyScale, localScale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return myParent; } set { SetParent(value, true); } }
        public Transform root { get { return myParent == null ? this : myParent.root; } }
        public int childCount { get { return allChildren.Count; } }
        public Transform GetChild(int _index) { return allChildren[_index]; }
        public IEnumerator GetEnumerator() { return allChildren.ToArray().GetEnumerator(); }

        public Vector3 TransformPoint(Vector3 _point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, _point);
            return myParent == null ? p : myParent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 _point)
        {
            Vector3 p = Quaternion.Inverse(localRotation) * ((myParent == null ? _point : myParent.InverseTransformPoint(_point)) - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }
        static float Div(float _a, float _b) { return _b == 0f ? 0f : _a / _b; }

        public void SetParent(Transform _parent) { SetParent(_parent, true); }
        public void SetParent(Transform _parent, bool _worldPositionStays)
        {
            if (_parent == myParent) return;
            for (Transform t = _parent; t != null; t = t.myParent) if (t == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            myParent?.allChildren.Remove(this);
            myParent = _parent;
            _parent?.allChildren.Add(this);
            if (_worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            UnityHost.ActiveChanged(gameObject, was);
        }

        public Transform Find(string _path)
        {
            Transform t = this;
            foreach (string part in _path.Split('/'))
            {
                t = t.allChildren.Find(_c => _c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void LookAt(Transform _target) { LookAt(_target.position); }
        public void LookAt(Vector3 _worldPosition) { LookAt(_worldPosition, Vector3.up); }
        public void LookAt(Vector3 _worldPosition, Vector3 _worldUp)
        {
            Vector3 dir = _worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, _worldUp);
        }
        public void RotateAround(Vector3 _point, Vector3 _axis, float _angle)
        {
            Quaternion q = Quaternion.AngleAxis(_angle, _axis);
            position = _point + q * (position - _point);
            rotation = q * rotation;
        }

        internal Transform ReplaceWith(Type _type)
        {
            if (GetType() == _type) return this;
            Transform t = (Transform)Activator.CreateInstance(_type);
            t.myGameObject = myGameObject;
            t.localPosition = localPosition;
            t.localRotation = localRotation;
            t.localScale = localScale;
            t.myParent = myParent;
            if (myParent != null) myParent.allChildren[myParent.allChildren.IndexOf(this)] = t;
            t.allChildren = allChildren;
            foreach (Transform c in allChildren) c.myParent = t;
            myGameObject.allComponents[myGameObject.allComponents.IndexOf(this)] = t;
            myGameObject.myTransform = t;
            isDestroyed = true;
            UnityHost.Register(t);
            return t;
        }
    }

    /// <summary>
    /// Anchors, offsets and size are only stored, and nothing derives position or size from them,
    /// while in Unity they lay out the rectangle against its parent.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMax, anchoredPosition, offsetMin, offsetMax, sizeDelta;
    }
}
