// Stand-in for the Unity engine (UnityEngine.Transform): the hierarchy of objects with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = new Quaternion(0f, 0f, 0f, 1f);
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub, unlike
        /// Unity, which throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves the object under the new parent, keeping its world placement when worldPositionStays.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // This stub sends no OnTransformParentChanged or OnTransformChildrenChanged message
            // when the parent changes, unlike Unity, which sends them to the moved object's
            // scripts and to the old and new parents.
            if (ReferenceEquals(parent, _parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = _gameObject.activeInHierarchy;
            bool wasInScene = _gameObject._inScene;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            else
            {
                World.RemoveRoot(_gameObject);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
                World.SetInScene(_gameObject, parent._gameObject._inScene);
            }
            else
            {
                World.AddRoot(_gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : new Vector3(1f, 1f, 1f);
                _localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            bool nowActive = _gameObject.activeInHierarchy;
            bool nowInScene = _gameObject._inScene;
            if (nowInScene && (!wasInScene || wasActive != nowActive))
            {
                World.ActivationChanged(_gameObject, nowActive);
            }
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t._children)
                {
                    if (child._gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(_children).GetEnumerator();
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : Mul(_parent.rotation, _localRotation); }
            set { _localRotation = _parent == null ? value : Mul(Inverse(_parent.rotation), value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (_parent == null)
                {
                    return _localScale;
                }
                Vector3 p = _parent.lossyScale;
                return new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            }
        }

        public Vector3 localEulerAngles
        {
            get { return ToEuler(_localRotation); }
            set { _localRotation = FromEuler(value.x, value.y, value.z); }
        }

        public Vector3 eulerAngles
        {
            get { return ToEuler(rotation); }
            set { rotation = FromEuler(value.x, value.y, value.z); }
        }

        /// <summary>A point in this transform's space taken to world space (scale, then rotation, then position, up the parents).</summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 scaled = new Vector3(position.x * _localScale.x, position.y * _localScale.y, position.z * _localScale.z);
            Vector3 p = Rotate(_localRotation, scaled);
            p = new Vector3(p.x + _localPosition.x, p.y + _localPosition.y, p.z + _localPosition.z);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
            p = new Vector3(p.x - _localPosition.x, p.y - _localPosition.y, p.z - _localPosition.z);
            p = Rotate(Inverse(_localRotation), p);
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z)
        {
            return InverseTransformPoint(new Vector3(x, y, z));
        }

        public void Translate(Vector3 translation)
        {
            position = Rotate(rotation, translation) + position;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        public void Rotate(Vector3 eulerAngles)
        {
            _localRotation = Mul(_localRotation, FromEuler(eulerAngles.x, eulerAngles.y, eulerAngles.z));
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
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

        /// <summary>Unity's order: rotate about z, then x, then y (degrees).</summary>
        internal static Quaternion FromEuler(float x, float y, float z)
        {
            const float toRad = (float)(Math.PI / 360.0);
            Quaternion qx = new Quaternion((float)Math.Sin(x * toRad), 0f, 0f, (float)Math.Cos(x * toRad));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(y * toRad), 0f, (float)Math.Cos(y * toRad));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(z * toRad), (float)Math.Cos(z * toRad));
            return Mul(Mul(qy, qx), qz);
        }

        internal static Vector3 ToEuler(Quaternion q)
        {
            const double toDeg = 180.0 / Math.PI;
            double sinX = 2.0 * (q.w * q.x - q.y * q.z);
            double x = Math.Abs(sinX) >= 1.0 ? Math.CopySign(Math.PI / 2.0, sinX) : Math.Asin(sinX);
            double y = Math.Atan2(2.0 * (q.w * q.y + q.x * q.z), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
            double z = Math.Atan2(2.0 * (q.w * q.z + q.x * q.y), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
            return new Vector3(Wrap(x * toDeg), Wrap(y * toDeg), Wrap(z * toDeg));
        }

        private static float Wrap(double degrees)
        {
            double d = degrees % 360.0;
            if (d < 0)
            {
                d += 360.0;
            }
            return (float)d;
        }
    }
}
