// Stand-in for the Unity engine's physics (namespace UnityEngine): a collider is an axis-aligned box
// around its object, rays hit the nearest box, and a rigidbody falls under gravity until it stands
// on a collider below it. Mass is 1; there is no rotation, friction or sideways collision.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }

    public enum ForceMode
    {
        Impulse,
        Acceleration
    }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial material;

        /// <summary>
        /// Half the box's size on each axis.
        /// </summary>
        internal virtual Vector3 extents => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size;

        internal override Vector3 extents => size * 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public float radius, height;

        internal override Vector3 extents => new Vector3(radius, height * 0.5f, radius);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        internal Vector3 _force;

        /// <summary>
        /// A force, spread over the next fixed step; with no mass, a force and an acceleration are
        /// the same.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            _force += force;
        }

        /// <summary>
        /// An impulse: the velocity changes now.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            velocity += force;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>
        /// The nearest hit; a collider that holds the ray's origin is missed.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = hits(origin, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return hits(ray.origin, ray.direction, maxDistance, -1).ToArray();
        }

        static IEnumerable<RaycastHit> hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 _direction = direction.normalized;
            float[] _origin = { origin.x, origin.y, origin.z }, _step = { _direction.x, _direction.y, _direction.z };
            foreach (Collider _collider in Engine.active<Collider>()) {
                if ((layerMask & (1 << _collider.gameObject.layer)) == 0) continue;
                Vector3 _center = _collider.transform.position, _extents = _collider.extents;
                float[] _low = { _center.x - _extents.x, _center.y - _extents.y, _center.z - _extents.z };
                float[] _high = { _center.x + _extents.x, _center.y + _extents.y, _center.z + _extents.z };
                float _near = float.NegativeInfinity, _far = float.PositiveInfinity;
                int _axis = 0;
                bool _inside = true, _missed = false;
                for (int i = 0; i < 3; i++) {
                    bool _outside = _origin[i] < _low[i] || _origin[i] > _high[i];
                    _inside &= !_outside;
                    if (MathF.Abs(_step[i]) < 1e-9f) {
                        _missed |= _outside;
                        continue;
                    }
                    float _enter = (_low[i] - _origin[i]) / _step[i], _exit = (_high[i] - _origin[i]) / _step[i];
                    if (_enter > _exit) (_enter, _exit) = (_exit, _enter);
                    if (_enter > _near) {
                        _near = _enter;
                        _axis = i;
                    }
                    _far = MathF.Min(_far, _exit);
                }
                if (_inside || _missed || _near > _far || _near < 0f || _near > maxDistance) continue;
                float[] _normal = new float[3];
                _normal[_axis] = -MathF.Sign(_step[_axis]);
                yield return new RaycastHit {
                    point = origin + _direction * _near,
                    normal = new Vector3(_normal[0], _normal[1], _normal[2]),
                    distance = _near,
                    collider = _collider
                };
            }
        }

        /// <summary>
        /// The fixed step: gravity and forces change each body's velocity, the body moves by it, and
        /// one falling onto a collider below it stops on top of it.
        /// </summary>
        internal static void step(float deltaTime)
        {
            Collider[] _colliders = Engine.active<Collider>().Where(c => !c.isTrigger).ToArray();
            foreach (Rigidbody _body in Engine.active<Rigidbody>()) {
                _body.velocity += (gravity + _body._force) * deltaTime;
                _body._force = Vector3.zero;
                Collider _own = _body.GetComponent<Collider>();
                Vector3 _extents = _own != null ? _own.extents : Vector3.zero;
                Vector3 _from = _body.transform.position, _to = _from + _body.velocity * deltaTime;
                foreach (Collider _collider in _colliders) {
                    if (_body.velocity.y > 0f || _collider == _own) continue;
                    Vector3 _center = _collider.transform.position, _size = _collider.extents;
                    float _top = _center.y + _size.y;
                    if (MathF.Abs(_to.x - _center.x) <= _extents.x + _size.x && MathF.Abs(_to.z - _center.z) <= _extents.z + _size.z
                        && _top <= _from.y - _extents.y + 1e-3f && _top >= _to.y - _extents.y) {
                        _to.y = _top + _extents.y;
                        _body.velocity.y = 0f;
                    }
                }
                _body.transform.position = _to;
            }
        }
    }
}
