// Stand-in for UnityEngine.Mesh, Graphics, ComputeShader, ComputeBuffer and Gizmos: no GPU here. Meshes keep the
// data they are given, compute buffers their size; kernels are found by name; drawing and dispatching do nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum ComputeBufferType
    {
        Default = 0,
        IndirectArguments = 256
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        /// <summary>
        /// The submesh argument is ignored and the length of the whole triangles array is returned;
        /// Unity counts that submesh's indices alone.
        /// </summary>
        public uint GetIndexCount(int submesh)
        {
            return (uint)triangles.Length;
        }

        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
        }
    }

    public sealed class ComputeBuffer : IDisposable
    {
        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default)
        {
        }

        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            this.count = count;
            this.stride = stride;
        }

        public int count { get; }
        public int stride { get; }

        public void SetData(Array data)
        {
        }

        public void Release()
        {
        }

        public void Dispose()
        {
            Release();
        }
    }

    public sealed class ComputeShader : Object
    {
        private readonly List<string> kernels = new List<string>();

        /// <summary>
        /// Any unseen name is added and gets the next index, in order of first lookup; Unity throws
        /// an ArgumentException for a kernel the shader lacks.
        /// </summary>
        public int FindKernel(string name)
        {
            if (!kernels.Contains(name))
            {
                kernels.Add(name);
            }
            return kernels.IndexOf(name);
        }

        public void SetFloat(string name, float val) { }
        public void SetInt(string name, int val) { }
        public void SetVector(string name, Vector4 val) { }
        public void SetTexture(int kernelIndex, string name, Texture texture) { }
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) { }
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { }
    }

    public static class Graphics
    {
        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds, ComputeBuffer bufferWithArgs,
            int argsOffset = 0, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On,
            bool receiveShadows = true, int layer = 0, Camera camera = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
