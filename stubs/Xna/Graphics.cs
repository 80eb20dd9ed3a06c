// Stand-in for the graphics of the XNA Framework 4.0 (see README.md): only what Minesweeper3D
// uses. Clear and DrawString are painted on the game's window; the 3D drawing is accepted and
// draws nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using Numerics = System.Numerics;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Keeps the frame's clear colour and a list of texts: Clear stores the colour and starts a new
    /// list, SpriteBatch.DrawString appends each text to it, and Present hands both to the window's
    /// form to paint. Viewport.Unproject maps a screen point and depth back through the inverted
    /// product of world, view and projection.
    /// </summary>
    public class GraphicsDevice
    {
        readonly GameWindow window;
        Color clearColor;
        /// <summary>The texts drawn since the last Clear, painted by Present.</summary>
        internal List<PaintedText> Texts = new List<PaintedText>();

        internal GraphicsDevice(GameWindow window) { this.window = window; }

        public Viewport Viewport { get; set; }
        public BlendState BlendState { get; set; }
        public RasterizerState RasterizerState { get; set; }

        public void Clear(Color color)
        {
            clearColor = color;
            Texts = new List<PaintedText>();
        }

        public void SetVertexBuffer(VertexBuffer buffer) { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }

        internal void Present() { window.Form.ShowFrame(clearColor.ToDrawing(), Texts); }
    }

    internal class PaintedText
    {
        public string Text;
        public Font Font;
        public PointF Position;
        public System.Drawing.Color Color;
    }

    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Viewport(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        /// <summary>
        /// From screen coordinates and a depth of 0 (near plane) to 1 (far plane) back into the
        /// space that world, view and projection map from.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Numerics.Matrix4x4 inverse;
            Numerics.Matrix4x4.Invert((world * view * projection).m, out inverse);
            var clip = new Numerics.Vector4((source.X - X) / Width * 2 - 1, 1 - (source.Y - Y) / Height * 2, source.Z, 1);
            var v = Numerics.Vector4.Transform(clip, inverse);
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }
    }

    public class BlendState
    {
        public static readonly BlendState AlphaBlend = new BlendState();
    }

    public class RasterizerState
    {
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState();
    }

    public enum PrimitiveType { TriangleList }

    public enum BufferUsage { WriteOnly }

    public struct VertexPositionNormalTexture
    {
        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate) { }
    }

    public class VertexBuffer : IDisposable
    {
        public VertexBuffer(GraphicsDevice device, Type vertexType, int vertexCount, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { }

        public void Dispose() { }
    }

    public class Texture2D
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    public class SpriteFont
    {
        internal Font Font;
    }

    public class EffectPass
    {
        public void Apply() { }
    }

    public class EffectTechnique
    {
        public EffectPass[] Passes = { new EffectPass() };
    }

    public class BasicEffect : IDisposable
    {
        public BasicEffect(GraphicsDevice device) { }

        public void Dispose() { }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public bool TextureEnabled { get; set; }
        public float Alpha { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Texture2D Texture { get; set; }
        public EffectTechnique CurrentTechnique { get; } = new EffectTechnique();
    }

    public class SpriteBatch
    {
        readonly GraphicsDevice device;

        public SpriteBatch(GraphicsDevice device) { this.device = device; }

        public void Begin() { }
        public void End() { }

        /// <summary>
        /// Draws nothing in this stub, unlike XNA, which draws the texture stretched over the
        /// rectangle and tinted by the colour.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destination, Color color) { }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            device.Texts.Add(new PaintedText { Text = text, Font = font.Font, Position = new PointF(position.X, position.Y), Color = color.ToDrawing() });
        }
    }
}
