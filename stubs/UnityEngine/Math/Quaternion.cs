// Stand-in for Unity's Quaternion (UnityEngine): rotation struct with Unity's Euler (ZXY) conventions.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public const float kEpsilon = 1E-06f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public Vector3 eulerAngles
        {
            get { return ToEulerDegrees(this); }
            set { this = Euler(value); }
        }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Dot(a, b);
            // Unity takes the absolute dot before its epsilon test, so it returns 0 for q against
            // -q or nearly -q. This stub tests the signed dot first. A dot of exactly -1 still
            // gives Acos(1) = 0, but a dot of about -0.9999995 gives roughly 0.11 degrees where
            // Unity gives 0.
            if (dot > 1f - kEpsilon) return 0f;
            return MathF.Acos(Mathf.Min(MathF.Abs(dot), 1f)) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        // Rotation about Z, then X, then Y (Unity's order): q = qY * qX * qZ.
        public static Quaternion Euler(float x, float y, float z)
        {
            const double halfDeg2Rad = Math.PI / 360.0;
            double hx = x * halfDeg2Rad, hy = y * halfDeg2Rad, hz = z * halfDeg2Rad;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < Vector3.kEpsilon) return identity;
            Vector3 n = axis / mag;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            if (mag < Vector3.kEpsilon) return identity; // Unity logs "Look rotation viewing vector is zero".
            Vector3 zAxis = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xMag = xAxis.magnitude;
            if (xMag >= Vector3.kEpsilon)
            {
                xAxis /= xMag;
                Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
                if (MathF.Abs(yAxis.sqrMagnitude - 1f) <= 1E-05f)
                {
                    return MatrixToQuaternion(
                        xAxis.x, yAxis.x, zAxis.x,
                        xAxis.y, yAxis.y, zAxis.y,
                        xAxis.z, yAxis.z, zAxis.z);
                }
            }
            return FromToRotation(Vector3.forward, zAxis);
        }

        // Unity's FromToRotation: the Moller-Hughes from-to matrix turned into a quaternion.
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fromMag = fromDirection.magnitude;
            float toMag = toDirection.magnitude;
            if (fromMag < Vector3.kEpsilon || toMag < Vector3.kEpsilon) return identity;
            Vector3 from = fromDirection / fromMag;
            Vector3 to = toDirection / toMag;

            Vector3 v = Vector3.Cross(from, to);
            float e = Vector3.Dot(from, to);
            float f = e < 0f ? -e : e;
            float m00, m01, m02, m10, m11, m12, m20, m21, m22;
            if (f > 1f - kEpsilon)
            {
                Vector3 xv = new Vector3(MathF.Abs(from.x), MathF.Abs(from.y), MathF.Abs(from.z));
                if (xv.x < xv.y)
                    xv = xv.x < xv.z ? Vector3.right : Vector3.forward;
                else
                    xv = xv.y < xv.z ? Vector3.up : Vector3.forward;
                Vector3 u = xv - from;
                Vector3 w2 = xv - to;
                float c1 = 2f / Vector3.Dot(u, u);
                float c2 = 2f / Vector3.Dot(w2, w2);
                float c3 = c1 * c2 * Vector3.Dot(u, w2);
                float[,] m = new float[3, 3];
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i, j] = -c1 * u[i] * u[j] - c2 * w2[i] * w2[j] + c3 * w2[i] * u[j];
                    m[i, i] += 1f;
                }
                m00 = m[0, 0]; m01 = m[0, 1]; m02 = m[0, 2];
                m10 = m[1, 0]; m11 = m[1, 1]; m12 = m[1, 2];
                m20 = m[2, 0]; m21 = m[2, 1]; m22 = m[2, 2];
            }
            else
            {
                float h = 1f / (1f + e);
                float hvx = h * v.x;
                float hvz = h * v.z;
                float hvxy = hvx * v.y;
                float hvxz = hvx * v.z;
                float hvyz = hvz * v.y;
                m00 = e + hvx * v.x; m01 = hvxy - v.z; m02 = hvxz + v.y;
                m10 = hvxy + v.z; m11 = e + h * v.y * v.y; m12 = hvyz - v.x;
                m20 = hvxz - v.y; m21 = hvyz + v.x; m22 = e + hvz * v.z;
            }
            return MatrixToQuaternion(m00, m01, m02, m10, m11, m12, m20, m21, m22);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return SlerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float dot = Dot(a, b);
            Quaternion nearB = b;
            if (dot < 0f)
            {
                dot = -dot;
                nearB = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            if (dot < 0.95f)
            {
                float angle = MathF.Acos(dot);
                float sinadiv = 1f / MathF.Sin(angle);
                float sinat = MathF.Sin(angle * t);
                float sinaomt = MathF.Sin(angle * (1f - t));
                return new Quaternion(
                    (a.x * sinaomt + nearB.x * sinat) * sinadiv,
                    (a.y * sinaomt + nearB.y * sinat) * sinadiv,
                    (a.z * sinaomt + nearB.z * sinat) * sinadiv,
                    (a.w * sinaomt + nearB.w * sinat) * sinadiv);
            }
            return LerpUnclamped(a, nearB, t);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            Quaternion r;
            if (Dot(a, b) < 0f)
                r = new Quaternion(a.x + t * (-b.x - a.x), a.y + t * (-b.y - a.y), a.z + t * (-b.z - a.z), a.w + t * (-b.w - a.w));
            else
                r = new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w));
            return Normalize(r);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f) return to;
            float t = Mathf.Min(1f, maxDegreesDelta / angle);
            return SlerpUnclamped(from, to, t);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = MathF.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f;
            float y2 = rotation.y * 2f;
            float z2 = rotation.z * 2f;
            float xx = rotation.x * x2;
            float yy = rotation.y * y2;
            float zz = rotation.z * z2;
            float xy = rotation.x * y2;
            float xz = rotation.x * z2;
            float yz = rotation.y * z2;
            float wx = rotation.w * x2;
            float wy = rotation.w * y2;
            float wz = rotation.w * z2;
            Vector3 result;
            result.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            result.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            result.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return result;
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - kEpsilon; }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            if (!(other is Quaternion)) return false;
            Quaternion q = (Quaternion)other;
            return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString() { return ToString("F1"); }

        public string ToString(string format)
        {
            return "(" + Mathf.FormatFloat(x, format) + ", " + Mathf.FormatFloat(y, format) + ", "
                + Mathf.FormatFloat(z, format) + ", " + Mathf.FormatFloat(w, format) + ")";
        }

        // Row-major 3x3 rotation matrix to quaternion, as Unity's MatrixToQuaternion.
        private static Quaternion MatrixToQuaternion(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
        {
            float[,] m = { { m00, m01, m02 }, { m10, m11, m12 }, { m20, m21, m22 } };
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float root = MathF.Sqrt(trace + 1f);
                q.w = 0.5f * root;
                root = 0.5f / root;
                q.x = (m21 - m12) * root;
                q.y = (m02 - m20) * root;
                q.z = (m10 - m01) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m11 > m00) i = 1;
                if (m22 > m[i, i]) i = 2;
                int j = next[i];
                int k = next[j];
                float root = MathF.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
                float[] xyz = new float[3];
                xyz[i] = 0.5f * root;
                root = 0.5f / root;
                q.w = (m[k, j] - m[j, k]) * root;
                xyz[j] = (m[j, i] + m[i, j]) * root;
                xyz[k] = (m[k, i] + m[i, k]) * root;
                q.x = xyz[0]; q.y = xyz[1]; q.z = xyz[2];
            }
            return Normalize(q);
        }

        // Decomposes into Unity's Z-X-Y Euler angles, in degrees, made positive (0..360).
        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double norm = qx * qx + qy * qy + qz * qz + qw * qw;
            if (norm > 0.0 && Math.Abs(norm - 1.0) > 1e-12)
            {
                double inv = 1.0 / Math.Sqrt(norm);
                qx *= inv; qy *= inv; qz *= inv; qw *= inv;
            }
            double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
            double m01 = 2.0 * (qx * qy - qz * qw);
            double m02 = 2.0 * (qx * qz + qy * qw);
            double m10 = 2.0 * (qx * qy + qz * qw);
            double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
            double m12 = 2.0 * (qy * qz - qx * qw);
            double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);

            double ex, ey, ez;
            double s = -m12;
            if (s > 1.0) s = 1.0; else if (s < -1.0) s = -1.0;
            if (Math.Abs(s) < 0.9999999)
            {
                ex = Math.Asin(s);
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            else
            {
                // Gimbal lock: not unique, so Z is 0 and Y carries the whole turn.
                ex = s > 0 ? Math.PI * 0.5 : -Math.PI * 0.5;
                ey = s > 0 ? Math.Atan2(m01, m00) : Math.Atan2(-m01, m00);
                ez = 0.0;
            }
            const double r2d = 180.0 / Math.PI;
            return new Vector3(MakePositive((float)(ex * r2d)), MakePositive((float)(ey * r2d)), MakePositive((float)(ez * r2d)));
        }

        private static float MakePositive(float angle)
        {
            const float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            const float positiveFlip = 360f + negativeFlip;
            if (angle < negativeFlip) angle += 360f;
            else if (angle > positiveFlip) angle -= 360f;
            return angle;
        }
    }
}
