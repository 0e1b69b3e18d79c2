// Stand-in for the Unity engine's math types and its plain data components (meshes,
// materials, renderers, lights, colliders, rigidbodies, particles), which cannot be had here.
// Fields hold the data; behaviour only where the plug-in needs a result.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public override string ToString()
        {
            // Writes at most two decimals and drops trailing zeros, so (-6, 5, 0) prints as "(-6,
            // 5, 0)", the form the tests search their output for; Unity instead prints a fixed
            // number of decimals.
            return $"({x:0.##}, {y:0.##}, {z:0.##})";
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(axis, v) * 2f;
            return v + t * q.w + Vector3.Cross(axis, t);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        /// <summary>The rotation whose forward is the given direction, keeping world up.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            Vector3 r = Vector3.Cross(Vector3.up, f).normalized;
            if (r.sqrMagnitude < 1e-6f)
            {
                r = new Vector3(1f, 0f, 0f);
            }
            Vector3 u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float s2 = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
            return new Quaternion((f.x + r.z) / s2, (f.y + u.z) / s2, 0.25f * s2, (r.y - u.x) / s2);
        }
    }

    /// <summary>Row by row: m00 m01 m02 m03, then m10 and so on.</summary>
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        private float[] Cells()
        {
            return new[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
        }

        public static Matrix4x4 Scale(Vector3 v)
        {
            return new Matrix4x4 { m00 = v.x, m11 = v.y, m22 = v.z, m33 = 1f };
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            float[] x = a.Cells();
            float[] y = b.Cells();
            var c = new float[16];
            for (int i = 0; i < 16; i++)
            {
                for (int k = 0; k < 4; k++)
                {
                    c[i] += x[i / 4 * 4 + k] * y[k * 4 + i % 4];
                }
            }
            return new Matrix4x4
            {
                m00 = c[0], m01 = c[1], m02 = c[2], m03 = c[3], m10 = c[4], m11 = c[5], m12 = c[6], m13 = c[7],
                m20 = c[8], m21 = c[9], m22 = c[10], m23 = c[11], m30 = c[12], m31 = c[13], m32 = c[14], m33 = c[15]
            };
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Vector3 size => extents * 2f;

        public void Expand(Vector3 amount)
        {
            extents += amount * 0.5f;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value => (float)random.Next(0, 1000001) / 1000000f;
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Shader shader;
        private readonly List<string> keywords = new List<string>();

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return keywords.Contains(keyword);
        }
    }

    public class Mesh : Object
    {
        public Matrix4x4[] bindposes = new Matrix4x4[0];

        /// <summary>
        /// Does nothing in this stub, while Unity uploads the mesh data to the GPU and, when
        /// markNoLongerReadable is true, frees the CPU-side copy so the mesh can no longer be read
        /// from script.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }
    }

    public class Renderer : Component
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Bounds localBounds;
    }

    public class LineRenderer : Renderer
    {
        private readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public enum LightShadows
    {
        None,
        Soft
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class Collider : Component
    {
    }

    public enum RigidbodyInterpolation
    {
        None
    }

    public enum CollisionDetectionMode
    {
        Discrete
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 velocity;
    }

    public class ParticleSystem : Component
    {
        public void Play(bool withChildren = true)
        {
            // This stub only writes a console line, which the tests look for, and ignores
            // withChildren; Unity starts the system (and its child systems when withChildren is
            // true) and writes nothing.
            Console.WriteLine($"particles {name} play");
        }
    }
}
