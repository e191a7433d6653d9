// Stand-in for the Unity engine: ray casts and sphere overlaps against sphere colliders on
// layers, layer names, and the perspective camera's viewport projection.
using System;
using System.Linq;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public sealed class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		internal float worldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public static class LayerMask {
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		public static int NameToLayer(string name) {
			for (int i = 0; i < 32; i++)
				if ((i < builtIn.Length ? builtIn[i] : Engine.layers[i]) == name) return i;
			return -1;
		}
	}

	public static class Physics {
		/// <summary>
		/// Only SphereCollider is searched here, so Raycast and OverlapSphere see no other collider
		/// shape, unlike Unity.
		/// </summary>
		static SphereCollider[] colliders(int layerMask) {
			return Object.FindObjectsOfType<SphereCollider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
			hit = new RaycastHit { distance = float.MaxValue };
			foreach (SphereCollider c in colliders(layerMask)) {
				Vector3 toCenter = c.worldCenter - ray.origin;
				float along = Vector3.Dot(toCenter, ray.direction);
				float miss2 = toCenter.sqrMagnitude - along * along;
				float r = c.worldRadius;
				if (miss2 > r * r) continue;
				float inside = Mathf.Sqrt(r * r - miss2);
				// When the ray starts inside a sphere, this stub reports the far side as the hit,
				// unlike Unity, whose Physics.Raycast does not detect a collider that holds the
				// ray origin.
				float d = along - inside >= 0 ? along - inside : along + inside;
				if (d < 0 || d > maxDistance || d >= hit.distance) continue;
				hit = new RaycastHit { collider = c, distance = d };
			}
			return hit.collider != null;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return colliders(layerMask).Where(c => (c.worldCenter - position).magnitude <= radius + c.worldRadius).ToArray<Collider>();
		}
	}

	public sealed class Camera : Behaviour {
		public float fieldOfView = 60;
		public Rect rect = new Rect(0, 0, 1, 1);

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Abs(p.z);
			float aspect = Screen.width * rect.width / (Screen.height * rect.height);
			if (h < 1e-6f) h = 1e-6f;
			return new Vector3(0.5f + 0.5f * p.x / (h * aspect), 0.5f + 0.5f * p.y / h, p.z);
		}
	}
}
