// Stand-in for the geometry inside Unity's physics engine (no Unity API of this name): every collider is an
// oriented box, or a sphere/capsule (a segment with a radius). Separation tests and ray tests on those shapes.
using System;

namespace UnityEngine
{
	internal struct Shape
	{
		internal bool box;
		internal Vector3 center, half; internal Quaternion rotation;   // box
		internal Vector3 a, b; internal float radius;                  // sphere (a == b) or capsule

		internal static Shape Box(Vector3 center, Quaternion rotation, Vector3 half)
		{
			return new Shape { box = true, center = center, rotation = rotation, half = half };
		}
		internal static Shape Round(Vector3 a, Vector3 b, float radius)
		{
			return new Shape { a = a, b = b, radius = radius, center = (a + b) * 0.5f, rotation = Quaternion.identity };
		}

		internal Shape Moved(Vector3 d)
		{
			Shape s = this;
			s.center += d; s.a += d; s.b += d;
			return s;
		}

		internal Bounds bounds
		{
			get
			{
				if (!box)
				{
					Bounds r = new Bounds(a, Vector3.zero);
					r.Encapsulate(b);
					r.Expand(radius * 2f);
					return r;
				}
				Vector3 e = Abs(rotation * new Vector3(half.x, 0, 0)) + Abs(rotation * new Vector3(0, half.y, 0)) + Abs(rotation * new Vector3(0, 0, half.z));
				return new Bounds(center, e * 2f);
			}
		}

		// The nearest point of the box, or of the segment, to p.
		internal Vector3 ClosestOnCore(Vector3 p)
		{
			if (box)
			{
				Vector3 l = Quaternion.Inverse(rotation) * (p - center);
				l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
				return center + rotation * l;
			}
			return OnSegment(a, b, p);
		}

		internal static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = Vector3.Dot(ab, ab);
			if (len2 < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	internal static class Geometry
	{
		// Signed distance between two shapes (negative: they overlap). normal points from t toward s,
		// point lies on t's surface.
		internal static float Separation(Shape s, Shape t, out Vector3 normal, out Vector3 point)
		{
			if (s.box && t.box) return BoxBox(s, t, out normal, out point);
			if (!s.box) return RoundAny(s, t, out normal, out point);
			Vector3 n, p;
			float sep = RoundAny(t, s, out n, out p);
			normal = -n;
			Vector3 core = t.ClosestOnCore(p);
			point = core + normal * t.radius;
			return sep;
		}

		internal static bool Overlap(Shape s, Shape t)
		{
			Vector3 n, p;
			return Separation(s, t, out n, out p) < 0f;
		}

		// s is a sphere or capsule; t any shape.
		static float RoundAny(Shape s, Shape t, out Vector3 normal, out Vector3 point)
		{
			Vector3 ps, pt;
			if (t.box) SegmentBox(s.a, s.b, t, out ps, out pt);
			else SegmentSegment(s.a, s.b, t.a, t.b, out ps, out pt);
			Vector3 d = ps - pt;
			float dist = d.magnitude;
			float tr = t.box ? 0f : t.radius;
			if (dist > 1e-6f)
			{
				normal = d / dist;
				point = pt + normal * tr;
				return dist - s.radius - tr;
			}
			if (!t.box)
			{
				normal = Vector3.up;
				point = pt + normal * tr;
				return -(s.radius + tr);
			}
			// The segment reaches inside the box: out through the nearest face.
			Vector3 l = Quaternion.Inverse(t.rotation) * (ps - t.center);
			int axis = 0; float depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float di = t.half[i] - Math.Abs(l[i]);
				if (di < depth) { depth = di; axis = i; }
			}
			Vector3 local = Vector3.zero;
			local[axis] = l[axis] >= 0f ? 1f : -1f;
			normal = t.rotation * local;
			point = ps + normal * depth;
			return -(depth + s.radius);
		}

		// Nearest points of segment a-b and box t, searched along the segment in the box's own frame (the distance
		// to a box is convex along a line).
		static void SegmentBox(Vector3 a, Vector3 b, Shape t, out Vector3 onSegment, out Vector3 onBox)
		{
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 la = inv * (a - t.center), lb = inv * (b - t.center), h = t.half;
			float u = 0f;
			if ((lb - la).sqrMagnitude > 1e-12f)
			{
				float lo = 0f, hi = 1f;
				for (int i = 0; i < 30; i++)
				{
					float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
					if (BoxDistance2(la + (lb - la) * m1, h) <= BoxDistance2(la + (lb - la) * m2, h)) hi = m2; else lo = m1;
				}
				u = (lo + hi) * 0.5f;
			}
			Vector3 p = la + (lb - la) * u;
			Vector3 q = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
			onSegment = t.center + t.rotation * p;
			onBox = t.center + t.rotation * q;
		}
		static float BoxDistance2(Vector3 p, Vector3 h)
		{
			float dx = Math.Max(Math.Abs(p.x) - h.x, 0f), dy = Math.Max(Math.Abs(p.y) - h.y, 0f), dz = Math.Max(Math.Abs(p.z) - h.z, 0f);
			return dx * dx + dy * dy + dz * dz;
		}

		// Nearest points of segments p1-q1 and p2-q2 (Ericson, Real-Time Collision Detection 5.1.9).
		static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= 1e-12f && e <= 1e-12f) { s = t = 0f; }
			else if (a <= 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else
				{
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		static float BoxBox(Shape s, Shape t, out Vector3 normal, out Vector3 point)
		{
			Vector3[] sa = { s.rotation * Vector3.right, s.rotation * Vector3.up, s.rotation * Vector3.forward };
			Vector3[] ta = { t.rotation * Vector3.right, t.rotation * Vector3.up, t.rotation * Vector3.forward };
			Vector3 d = s.center - t.center;
			float best = float.NegativeInfinity;
			normal = Vector3.up;
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis = i < 3 ? sa[i] : i < 6 ? ta[i - 3] : Vector3.Cross(sa[(i - 6) / 3], ta[(i - 6) % 3]);
				float len = axis.magnitude;
				if (len < 1e-5f) continue;
				axis /= len;
				float rs = 0f, rt = 0f;
				for (int k = 0; k < 3; k++)
				{
					rs += Math.Abs(Vector3.Dot(sa[k], axis)) * s.half[k];
					rt += Math.Abs(Vector3.Dot(ta[k], axis)) * t.half[k];
				}
				float dd = Vector3.Dot(d, axis);
				float gap = Math.Abs(dd) - rs - rt;
				// Face axes win ties over edge axes, so a box resting on a box gets the face's normal.
				if (gap > best + (i < 6 ? 0f : 1e-4f)) { best = gap; normal = dd >= 0f ? axis : -axis; }
			}
			point = t.ClosestOnCore(s.ClosestOnCore(t.center));
			return best;
		}

		// The distance along dir (a unit vector) at which the ray enters the shape; none when it starts inside.
		internal static bool Raycast(Shape s, Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			if (s.box) return RayBox(s, origin, dir, maxDistance, ref distance, ref normal);
			if (Vector3.Distance(Shape.OnSegment(s.a, s.b, origin), origin) < s.radius) return false;
			bool hit = false;
			distance = float.PositiveInfinity;
			RaySphere(s.a, s.radius, origin, dir, ref hit, ref distance, ref normal);
			RaySphere(s.b, s.radius, origin, dir, ref hit, ref distance, ref normal);
			Vector3 ab = s.b - s.a;
			float len2 = Vector3.Dot(ab, ab);
			if (len2 > 1e-12f)
			{
				Vector3 ao = origin - s.a;
				Vector3 dp = dir - ab * (Vector3.Dot(dir, ab) / len2);
				Vector3 op = ao - ab * (Vector3.Dot(ao, ab) / len2);
				float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(dp, op), qc = Vector3.Dot(op, op) - s.radius * s.radius;
				float disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					float t = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
					float along = Vector3.Dot(ao + dir * t, ab) / len2;
					if (t >= 0f && along >= 0f && along <= 1f && t < distance)
					{
						hit = true; distance = t;
						normal = (op + dp * t) / s.radius;
					}
				}
			}
			return hit && distance <= maxDistance;
		}

		static void RaySphere(Vector3 c, float r, Vector3 origin, Vector3 dir, ref bool hit, ref float distance, ref Vector3 normal)
		{
			Vector3 m = origin - c;
			float b = Vector3.Dot(m, dir), cc = Vector3.Dot(m, m) - r * r;
			if (cc > 0f && b > 0f) return;
			float disc = b * b - cc;
			if (disc < 0f) return;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f || t >= distance) return;
			hit = true; distance = t;
			normal = (origin + dir * t - c).normalized;
		}

		static bool RayBox(Shape s, Vector3 origin, Vector3 dir, float maxDistance, ref float distance, ref Vector3 normal)
		{
			Quaternion inv = Quaternion.Inverse(s.rotation);
			Vector3 o = inv * (origin - s.center), d = inv * dir;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 n = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > s.half[i]) return false;
					continue;
				}
				float t1 = (-s.half[i] - o[i]) / d[i], t2 = (s.half[i] - o[i]) / d[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin)
				{
					tmin = t1;
					n = Vector3.zero;
					n[i] = d[i] > 0f ? -1f : 1f;
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < -1e-5f || tmin > maxDistance) return false;
			distance = Math.Max(tmin, 0f);
			normal = s.rotation * n;
			return true;
		}
	}
}
