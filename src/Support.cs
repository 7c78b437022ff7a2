/*
 * Plain value types for a Direct3D 11 program: a vertex with position, color and texture
 * coordinate, a shader data block of two matrices and a position, and a pair of integer grid
 * coordinates.
 */
using System;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;
using SharpDX.Mathematics;
using SharpDX.Windows;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using Rectangle = SharpDX.Rectangle;
using System.Windows.Forms;
using SharpDX.DXGI;

namespace ConsoleApp3
{
    struct VertexUV
    {
        /// <summary>
        /// Private fields set only by the constructor; in order they take 16 + 16 + 8 = 40 bytes
        /// per vertex.
        /// </summary>
        private Vector4 Position;
        private Vector4 Color;
        private Vector2 UV;

        public VertexUV(Vector4 pos, Vector4 col, Vector2 uv)
        {
            Position = pos;
            Color = col;
            UV = uv;
        }
    }

    struct ShaderBuffer
    {
        public Matrix ModelRot;
        public Vector4 Pos;
        public Matrix CameraRot;

        /// <summary>
        /// The bool is unused; this leaves both matrices zero except their fourth columns, which
        /// become all ones, unlike default(ShaderBuffer).
        /// </summary>
        public ShaderBuffer(bool ignored)
        {
            ModelRot = new Matrix();
            ModelRot.Column4 = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            CameraRot = new Matrix();
            CameraRot.Column4 = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            Pos = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
        }
    }

    struct Cube
    {
        public int x, y;

        public Cube(int X, int Y)
        {
            x = X;
            y = Y;
        }
    }
}
