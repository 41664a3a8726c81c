// Stand-in for Unity's math types (Vector2/3/4, Quaternion, Matrix4x4, Mathf, Rect, Color, Bounds, Ray, Random,
// LayerMask), computed as Unity computes them: left-handed, degrees, Euler order Z, X, Y (q = Y * X * Z).
using System;
using System.Globalization;
#pragma warning disable 660, 661
namespace UnityEngine {
static class MathFmt { public static string F(string f, params float[] v) { var s = new string[v.Length];
    for (int i = 0; i < v.Length; i++) s[i] = v[i].ToString(f, CultureInfo.InvariantCulture); return string.Join(", ", s); } }

public struct Vector2 {
  public float x, y;
  public Vector2(float x, float y) { this.x = x; this.y = y; }
  public static Vector2 zero => new Vector2(0, 0);
  public float sqrMagnitude => x * x + y * y;
  public float magnitude => (float)Math.Sqrt(sqrMagnitude);
  public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
  public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
  public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
  public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
  public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
  public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
  public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
  public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
  public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
  public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
  public override string ToString() => "(" + MathFmt.F("F1", x, y) + ")";
}

public struct Vector3 {
  public float x, y, z;
  public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  public static Vector3 zero => new Vector3(0, 0, 0);
  public static Vector3 one => new Vector3(1, 1, 1);
  public static Vector3 up => new Vector3(0, 1, 0);
  public static Vector3 right => new Vector3(1, 0, 0);
  public static Vector3 forward => new Vector3(0, 0, 1);
  public float sqrMagnitude => x * x + y * y + z * z;
  public float magnitude => (float)Math.Sqrt(sqrMagnitude);
  public Vector3 normalized => Normalize(this);
  public void Normalize() { this = Normalize(this); }
  public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1E-05f ? v / m : zero; }
  public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
  public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
  public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
  public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
  public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
  public static Vector3 Reflect(Vector3 d, Vector3 n) => -2f * Dot(n, d) * n + d;
  public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
  public static float Angle(Vector3 a, Vector3 b) {
    float d = (float)Math.Sqrt(a.sqrMagnitude * b.sqrMagnitude);
    return d < 1E-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg; }
  public static Vector3 MoveTowards(Vector3 c, Vector3 t, float maxDelta) {
    Vector3 d = t - c; float m = d.magnitude; return m <= maxDelta || m == 0 ? t : c + d / m * maxDelta; }
  public static void OrthoNormalize(ref Vector3 n, ref Vector3 t, ref Vector3 b) {
    float m = n.magnitude; n = m > 1E-05f ? n / m : right;
    t -= Dot(n, t) * n; m = t.magnitude; t = m > 1E-05f ? t / m : Ortho(n);
    b -= Dot(n, b) * n + Dot(t, b) * t; m = b.magnitude; b = m > 1E-05f ? b / m : Cross(n, t); }
  static Vector3 Ortho(Vector3 n) {
    if (Math.Abs(n.z) > 0.70710677f) { float k = 1 / (float)Math.Sqrt(n.y * n.y + n.z * n.z); return new Vector3(0, -n.z * k, n.y * k); }
    float q = 1 / (float)Math.Sqrt(n.x * n.x + n.y * n.y); return new Vector3(-n.y * q, n.x * q, 0); }
  public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float smoothTime, float maxSpeed = Mathf.Infinity) =>
    SmoothDamp(c, t, ref v, smoothTime, maxSpeed, Time.deltaTime);
  public static Vector3 SmoothDamp(Vector3 c, Vector3 t, ref Vector3 v, float smoothTime, float maxSpeed, float dt) {
    smoothTime = Math.Max(0.0001f, smoothTime); float om = 2f / smoothTime, x = om * dt;
    float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
    Vector3 ch = c - t, orig = t; float mc = maxSpeed * smoothTime, sq = ch.sqrMagnitude;
    if (sq > mc * mc) ch = ch / (float)Math.Sqrt(sq) * mc;
    t = c - ch; Vector3 tmp = (v + om * ch) * dt; v = (v - om * tmp) * e;
    Vector3 o = t + (ch + tmp) * e;
    if (Dot(orig - c, o - orig) > 0) { o = orig; v = (o - orig) / dt; }
    return o; }
  public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
  public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
  public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
  public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
  public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
  public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
  public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
  public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
  public override string ToString() => "(" + MathFmt.F("F1", x, y, z) + ")";
}

public struct Vector4 {
  public float x, y, z, w;
  public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
  public override string ToString() => "(" + MathFmt.F("F1", x, y, z, w) + ")";
}

public struct Quaternion {
  public float x, y, z, w;
  public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
  public static Quaternion identity => new Quaternion(0, 0, 0, 1);
  static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
  public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n > 0 ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q; }
  public static Quaternion AngleAxis(float angle, Vector3 axis) {
    double m = axis.magnitude; if (m < 1E-06) return identity;
    double h = angle * Math.PI / 360, s = Math.Sin(h) / m;
    return Q(axis.x * s, axis.y * s, axis.z * s, Math.Cos(h)); }
  public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
  public static Quaternion Euler(float x, float y, float z) {
    double k = Math.PI / 360, sx = Math.Sin(x * k), cx = Math.Cos(x * k), sy = Math.Sin(y * k), cy = Math.Cos(y * k), sz = Math.Sin(z * k), cz = Math.Cos(z * k);
    return Q(cy * sx * cz + sy * cx * sz, sy * cx * cz - cy * sx * sz, cy * cx * sz - sy * sx * cz, cy * cx * cz + sy * sx * sz); }
  public Vector3 eulerAngles {
    get {
      double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w); if (n == 0) return Vector3.zero;
      double X = x / n, Y = y / n, Z = z / n, W = w / n, ex, ey, ez;
      double m12 = 2 * (Y * Z - W * X);
      if (Math.Abs(m12) < 0.9999995) {
        ex = Math.Asin(-m12); ey = Math.Atan2(2 * (X * Z + W * Y), 1 - 2 * (X * X + Y * Y)); ez = Math.Atan2(2 * (X * Y + W * Z), 1 - 2 * (X * X + Z * Z));
      } else { ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2; ey = Math.Atan2(-2 * (X * Z - W * Y), 1 - 2 * (Y * Y + Z * Z)); ez = 0; }
      return new Vector3(Deg(ex), Deg(ey), Deg(ez)); }
    set { this = Euler(value); } }
  static float Deg(double r) { double d = r * 180 / Math.PI % 360; if (d < 0) d += 360; float f = (float)d; return f >= 360f || f == 0 ? 0 : f; }
  public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
  public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
    // A zero or near-zero forward gives identity silently here. Unity also returns identity, but
    // it logs that the look rotation viewing vector is zero.
    Vector3 f = forward.normalized; if (f == Vector3.zero) return identity;
    Vector3 r = Vector3.Cross(up, f);
    if (r.sqrMagnitude < 1E-10f) {
      Vector3 ax = Vector3.Cross(Vector3.forward, f);
      return ax.sqrMagnitude < 1E-10f ? (f.z > 0 ? identity : AngleAxis(180, Vector3.up)) : AngleAxis(Vector3.Angle(Vector3.forward, f), ax); }
    r = r.normalized; Vector3 u = Vector3.Cross(f, r);
    double m00 = r.x, m11 = u.y, m22 = f.z, t = m00 + m11 + m22, s;
    if (t > 0) { s = Math.Sqrt(t + 1) * 2; return Q((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
    if (m00 > m11 && m00 > m22) { s = Math.Sqrt(1 + m00 - m11 - m22) * 2; return Q(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
    if (m11 > m22) { s = Math.Sqrt(1 + m11 - m00 - m22) * 2; return Q((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s); }
    s = Math.Sqrt(1 + m22 - m00 - m11) * 2; return Q((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s); }
  static Quaternion Q(double x, double y, double z, double w) => new Quaternion((float)x, (float)y, (float)z, (float)w);
  public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
  static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
    double d = Dot(a, b), sg = 1; if (d < 0) { d = -d; sg = -1; }
    double ka, kb;
    if (d > 0.9995) { ka = 1 - t; kb = t; } else { double th = Math.Acos(d), s = Math.Sin(th); ka = Math.Sin((1 - t) * th) / s; kb = Math.Sin(t * th) / s; }
    kb *= sg; double qx = ka * a.x + kb * b.x, qy = ka * a.y + kb * b.y, qz = ka * a.z + kb * b.z, qw = ka * a.w + kb * b.w;
    double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw); if (n == 0) return identity;
    return Q(qx / n, qy / n, qz / n, qw / n); }
  public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
    float a = Angle(from, to); return a == 0 ? to : SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / a)); }
  public static float Angle(Quaternion a, Quaternion b) {
    float d = Math.Min(Math.Abs(Dot(a, b)), 1f); return d > 0.999999f ? 0 : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg; }
  public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
    a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
    a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
  public static Vector3 operator *(Quaternion q, Vector3 p) {
    float x = q.x * 2, y = q.y * 2, z = q.z * 2, xx = q.x * x, yy = q.y * y, zz = q.z * z, xy = q.x * y, xz = q.x * z, yz = q.y * z;
    float wx = q.w * x, wy = q.w * y, wz = q.w * z;
    return new Vector3((1 - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z, (xy + wz) * p.x + (1 - (xx + zz)) * p.y + (yz - wx) * p.z,
      (xz - wy) * p.x + (yz + wx) * p.y + (1 - (xx + yy)) * p.z); }
  public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
  public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
  public override string ToString() => "(" + MathFmt.F("F1", x, y, z, w) + ")";
}

public struct Matrix4x4 {
  public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
  public float this[int r, int c] { get => this[r + c * 4]; set => this[r + c * 4] = value; }
  public float this[int i] {
    get => i switch { 0 => m00, 1 => m10, 2 => m20, 3 => m30, 4 => m01, 5 => m11, 6 => m21, 7 => m31, 8 => m02, 9 => m12, 10 => m22, 11 => m32,
      12 => m03, 13 => m13, 14 => m23, 15 => m33, _ => throw new IndexOutOfRangeException("Invalid matrix index!") };
    set { switch (i) { case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
      case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
      case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
      case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
      default: throw new IndexOutOfRangeException("Invalid matrix index!"); } } }
  public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
  public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s) {
    Vector3 a = q * new Vector3(s.x, 0, 0), b = q * new Vector3(0, s.y, 0), c = q * new Vector3(0, 0, s.z);
    return new Matrix4x4 { m00 = a.x, m10 = a.y, m20 = a.z, m01 = b.x, m11 = b.y, m21 = b.z, m02 = c.x, m12 = c.y, m22 = c.z,
      m03 = p.x, m13 = p.y, m23 = p.z, m33 = 1 }; }
  public Matrix4x4 inverse { get {
    var a = new double[4, 8]; for (int r = 0; r < 4; r++) { for (int c = 0; c < 4; c++) a[r, c] = this[r, c]; a[r, r + 4] = 1; }
    for (int c = 0; c < 4; c++) {
      int p = c; for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
      if (Math.Abs(a[p, c]) < 1e-12) return new Matrix4x4();
      for (int k = 0; k < 8; k++) (a[c, k], a[p, k]) = (a[p, k], a[c, k]);
      double d = a[c, c]; for (int k = 0; k < 8; k++) a[c, k] /= d;
      for (int r = 0; r < 4; r++) if (r != c) { double f = a[r, c]; for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k]; } }
    var m = new Matrix4x4(); for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m[r, c] = (float)a[r, c + 4]; return m; } }
  public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
    var m = new Matrix4x4(); for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++)
      m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c]; return m; }
  public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03,
    m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
  public override string ToString() { var s = "";
    for (int r = 0; r < 4; r++) s += MathFmt.F("F5", this[r, 0], this[r, 1], this[r, 2], this[r, 3]).Replace(", ", "\t") + "\n"; return s; }
}

public static class Mathf {
  public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, Epsilon = float.Epsilon;
  public const float Deg2Rad = PI * 2f / 360f, Rad2Deg = 1f / Deg2Rad;
  public static float Sin(float f) => (float)Math.Sin(f);
  public static float Cos(float f) => (float)Math.Cos(f);
  public static float Tan(float f) => (float)Math.Tan(f);
  public static float Acos(float f) => (float)Math.Acos(f);
  public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
  public static float Sqrt(float f) => (float)Math.Sqrt(f);
  public static float Pow(float f, float p) => (float)Math.Pow(f, p);
  public static float Abs(float f) => Math.Abs(f);
  public static int Abs(int v) => Math.Abs(v);
  public static float Sign(float f) => f >= 0 ? 1f : -1f;
  public static float Round(float f) => (float)Math.Round(f);
  public static int RoundToInt(float f) => (int)Math.Round(f);
  public static int CeilToInt(float f) => (int)Math.Ceiling(f);
  public static int FloorToInt(float f) => (int)Math.Floor(f);
  public static float Min(float a, float b) => a < b ? a : b;
  public static int Min(int a, int b) => a < b ? a : b;
  public static float Max(float a, float b) => a > b ? a : b;
  public static int Max(int a, int b) => a > b ? a : b;
  public static float Min(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var f in v) if (f < m) m = f; return m; }
  public static int Min(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var f in v) if (f < m) m = f; return m; }
  public static float Max(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var f in v) if (f > m) m = f; return m; }
  public static int Max(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var f in v) if (f > m) m = f; return m; }
  public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
  public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
  public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
  public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
  public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
  public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0, length);
  public static float DeltaAngle(float current, float target) { float d = Repeat(target - current, 360); return d > 180 ? d - 360 : d; }
  public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
  public static float MoveTowards(float c, float t, float maxDelta) => Math.Abs(t - c) <= maxDelta ? t : c + Sign(t - c) * maxDelta;
  public static float SmoothDamp(float c, float t, ref float v, float smoothTime, float maxSpeed = Infinity) =>
    SmoothDamp(c, t, ref v, smoothTime, maxSpeed, Time.deltaTime);
  public static float SmoothDamp(float c, float t, ref float v, float smoothTime, float maxSpeed, float dt) {
    smoothTime = Max(0.0001f, smoothTime); float om = 2f / smoothTime, x = om * dt;
    float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x), ch = c - t, orig = t, mc = maxSpeed * smoothTime;
    ch = Clamp(ch, -mc, mc); t = c - ch; float tmp = (v + om * ch) * dt; v = (v - om * tmp) * e;
    float o = t + (ch + tmp) * e; if (orig - c > 0 == o > orig) { o = orig; v = (o - orig) / dt; } return o; }
  // gradient noise: unit gradients hashed from the lattice corners, quintic fade, mapped from [-0.71, 0.71] to [0, 1]
  public static float PerlinNoise(float x, float y) {
    double fx = Math.Floor(x), fy = Math.Floor(y), dx = x - fx, dy = y - fy; int ix = (int)fx, iy = (int)fy;
    double u = Fade(dx), v = Fade(dy);
    double a = Grad(ix, iy, dx, dy), b = Grad(ix + 1, iy, dx - 1, dy), c = Grad(ix, iy + 1, dx, dy - 1), d = Grad(ix + 1, iy + 1, dx - 1, dy - 1);
    double n = a + (b - a) * u + (c - a + (a - b - c + d) * u) * v;
    return Clamp01((float)(0.5 + n * 0.70710678)); }
  static double Fade(double t) => t * t * t * (t * (t * 6 - 15) + 10);
  static double Grad(int ix, int iy, double dx, double dy) {
    uint h = unchecked((uint)(ix * 374761393 + iy * 668265263)); h = (h ^ (h >> 13)) * 1274126177u; h ^= h >> 16;
    double g = (h & 0xFFFF) * (2 * Math.PI / 65536); return Math.Cos(g) * dx + Math.Sin(g) * dy; }
}

public struct Rect {
  public float x, y, width, height;
  public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
  public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
  public bool Contains(Vector3 p) => Contains(new Vector2(p.x, p.y));
  public override string ToString() => "(x:" + MathFmt.F("F2", x) + ", y:" + MathFmt.F("F2", y) + ", width:" + MathFmt.F("F2", width) + ", height:" + MathFmt.F("F2", height) + ")";
}

public struct Color {
  public float r, g, b, a;
  public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  public Color(float r, float g, float b) : this(r, g, b, 1) {}
  public static Color black => new Color(0, 0, 0, 1); public static Color white => new Color(1, 1, 1, 1);
  public static Color clear => new Color(0, 0, 0, 0); public static Color red => new Color(1, 0, 0, 1);
  public static Color green => new Color(0, 1, 0, 1); public static Color blue => new Color(0, 0, 1, 1);
  public static Color yellow => new Color(1, 0.921568632f, 0.0156862754f, 1);
  public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
  public static Color Lerp(Color a, Color b, float t) => a + (b - a) * Mathf.Clamp01(t);
  public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
  public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
  public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
  public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
  public static Color operator *(float d, Color a) => a * d;
  public static Color operator /(Color a, float d) => new Color(a.r / d, a.g / d, a.b / d, a.a / d);
  public static bool operator ==(Color x, Color y) { Color d = x - y; return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 9.99999944E-11f; }
  public static bool operator !=(Color x, Color y) => !(x == y);
  public override string ToString() => "RGBA(" + MathFmt.F("F3", r, g, b, a) + ")";
}

public struct Bounds {
  Vector3 c, e;
  public Bounds(Vector3 center, Vector3 size) { c = center; e = size * 0.5f; }
  public Vector3 center { get => c; set => c = value; }
  public Vector3 extents { get => e; set => e = value; }
  public Vector3 size { get => e * 2f; set => e = value * 0.5f; }
  public Vector3 min { get => c - e; set => SetMinMax(value, max); }
  public Vector3 max { get => c + e; set => SetMinMax(min, value); }
  public void SetMinMax(Vector3 min, Vector3 max) { e = (max - min) * 0.5f; c = min + e; }
  static Vector3 Mn(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
  static Vector3 Mx(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
  public void Encapsulate(Vector3 p) { SetMinMax(Mn(min, p), Mx(max, p)); }
  public void Encapsulate(Bounds b) { Encapsulate(b.c - b.e); Encapsulate(b.c + b.e); }
  public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z; }
  public Vector3 ClosestPoint(Vector3 p) => Mx(min, Mn(max, p));
  public override string ToString() => "Center: " + c + ", Extents: " + e;
}

public struct Ray {
  Vector3 o, d;
  public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
  public Vector3 origin { get => o; set => o = value; }
  public Vector3 direction { get => d; set => d = value.normalized; }
  public override string ToString() => "Origin: " + o + ", Dir: " + d;
}

public static class Random {
  static System.Random R => System.Random.Shared;
  /// <summary>
  /// NextDouble never returns 1, so value lies in [0, 1) and the float Range never reaches max.
  /// Unity's Random.value and float Range include both ends.
  /// </summary>
  public static float value => (float)R.NextDouble();
  public static float Range(float min, float max) => min + (max - min) * value;
  public static int Range(int min, int max) => max > min ? R.Next(min, max) : max == min ? min : min - R.Next(min - max);
  static float S => Range(-1f, 1f);
  public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(S, S, S); while (v.sqrMagnitude > 1); return v; } }
}

public struct LayerMask {
  int m;
  public int value { get => m; set => m = value; }
  public static implicit operator int(LayerMask l) => l.m;
  public static implicit operator LayerMask(int i) => new LayerMask { m = i };
  // Unity's built-in layers, then the game's own from 8 up
  static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
    "HUD", "PlayerAllies", "PlayerAxis", "PlayerGeneric" };
  public static int NameToLayer(string name) => name == null || name == "" ? -1 : Array.IndexOf(names, name);
}
}
