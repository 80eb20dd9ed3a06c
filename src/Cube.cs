/*
 * Builds an axis-aligned box mesh around shapePosition whose corners lie at plus or minus
 * shapeSize on each axis. The mesh is a 36-vertex triangle list with two triangles per face, and
 * each vertex carries its face normal and texture coordinates. The constructor computes the
 * vertices once and uploads them to a write-only VertexBuffer on the given device. RenderShape
 * only binds that buffer and draws it, so an effect must already be applied on the device, and
 * Dispose releases the buffer. Changing shapeSize or shapePosition after construction does not
 * rebuild the buffer, so the drawn box keeps its original geometry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;
using Minesweeper3D;

namespace Minesweeper3D {
    class Cube : IDisposable {
        /// <summary>
        /// Half-extent per axis: size (1,2,1) at the origin spans x from -1 to 1 and y from -2 to
        /// 2. It also scales the normals and the texture coordinates.
        /// </summary>
        public Vector3 shapeSize;
        public Vector3 shapePosition;

        /// <summary>
        /// CPU copy of the mesh, kept after upload because the buffer is created write-only.
        /// </summary>
        VertexPositionNormalTexture[] shapeVertices;
        /// <summary>
        /// Primitive count passed to DrawPrimitives; it must stay equal to 36 vertices divided by
        /// three.
        /// </summary>
        int shapeTriangles;
        VertexBuffer shapeBuffer;

        GraphicsDevice device;

        /// <summary>
        /// The mesh is built and uploaded immediately, so the device must already be able to create
        /// buffers.
        /// </summary>
        public Cube(Vector3 size, Vector3 position, GraphicsDevice device) {
            this.device = device;

            shapeSize = size;
            shapePosition = position;

            BuildShape();
        }

        /// <summary>
        /// Called only from the constructor, so the geometry reflects the size and position at
        /// construction time.
        /// </summary>
        private void BuildShape() {
            shapeTriangles = 12;
            shapeVertices = new VertexPositionNormalTexture[36];

            // Calculate the position of the vertices on the top face.
            Vector3 topLeftFront =      shapePosition + new Vector3(-1.0f, 1.0f, -1.0f) * shapeSize;
            // Corner names map to axes as follows: top means z = -1, btm z = +1, Front y = +1,
            // Back y = -1, Left x = -1 and Right x = +1. For example, btmRightBack is
            // shapePosition + (1,-1,1) * shapeSize.
            Vector3 topLeftBack =       shapePosition + new Vector3(-1.0f, -1.0f, -1.0f) * shapeSize;
            Vector3 topRightFront =     shapePosition + new Vector3(1.0f, 1.0f, -1.0f) * shapeSize;
            Vector3 topRightBack =      shapePosition + new Vector3(1.0f, -1.0f, -1.0f) * shapeSize;

            // Calculate the position of the vertices on the bottom face.
            Vector3 btmLeftFront =      shapePosition + new Vector3(-1.0f, 1.0f, 1.0f) * shapeSize;
            Vector3 btmRightFront =     shapePosition + new Vector3(1.0f, 1.0f, 1.0f) * shapeSize;
            Vector3 btmLeftBack =       shapePosition + new Vector3(-1.0f, -1.0f, 1.0f) * shapeSize;
            Vector3 btmRightBack =      shapePosition + new Vector3(1.0f, -1.0f, 1.0f) * shapeSize;

            // Normal vectors for each face (needed for lighting / display)
            Vector3 normalFront =       new Vector3(0.0f, 0.0f, -1.0f) * shapeSize;
            Vector3 normalBack =        new Vector3(0.0f, 0.0f, 1.0f) * shapeSize;
            Vector3 normalTop =         new Vector3(0.0f, 1.0f, 0.0f) * shapeSize;
            Vector3 normalBottom =      new Vector3(0.0f, -1.0f, 0.0f) * shapeSize;
            Vector3 normalLeft =        new Vector3(-1.0f, 0.0f, 0.0f) * shapeSize;
            Vector3 normalRight =       new Vector3(1.0f, 0.0f, 0.0f) * shapeSize;

            // Texture coordinates run from 0 to half the size. With shapeSize (1,1,1) each face
            // maps the upper-left quarter of the texture, and with (2,2,2) the coordinates reach
            // 1.0. The Z size never enters them.
            Vector2 textureTopRight = new Vector2(0.5f * shapeSize.X, 0.0f * shapeSize.Y);
            Vector2 textureTopLeft = new Vector2(0.0f * shapeSize.X, 0.0f * shapeSize.Y);
            Vector2 textureBottomRight = new Vector2(0.5f * shapeSize.X, 0.5f * shapeSize.Y);
            Vector2 textureBottomLeft = new Vector2(0.0f * shapeSize.X, 0.5f * shapeSize.Y);

            // Define the vertices and their normals and texture positions
            // Front
            shapeVertices[0] = new VertexPositionNormalTexture(topLeftFront, normalFront, textureTopRight);
            shapeVertices[1] = new VertexPositionNormalTexture(topLeftBack, normalFront, textureBottomRight);
            shapeVertices[2] = new VertexPositionNormalTexture(topRightFront, normalFront, textureTopLeft);
            shapeVertices[3] = new VertexPositionNormalTexture(topLeftBack, normalFront, textureBottomRight);
            shapeVertices[4] = new VertexPositionNormalTexture(topRightBack, normalFront, textureBottomLeft);
            shapeVertices[5] = new VertexPositionNormalTexture(topRightFront, normalFront, textureTopLeft);

            // Back
            shapeVertices[6] = new VertexPositionNormalTexture(btmLeftFront, normalBack, textureTopLeft);
            shapeVertices[7] = new VertexPositionNormalTexture(btmRightFront, normalBack, textureTopRight);
            shapeVertices[8] = new VertexPositionNormalTexture(btmLeftBack, normalBack, textureBottomLeft);
            shapeVertices[9] = new VertexPositionNormalTexture(btmLeftBack, normalBack, textureBottomLeft);
            shapeVertices[10] = new VertexPositionNormalTexture(btmRightFront, normalBack, textureTopRight);
            shapeVertices[11] = new VertexPositionNormalTexture(btmRightBack, normalBack, textureBottomRight);

            // Top
            shapeVertices[12] = new VertexPositionNormalTexture(topLeftFront, normalTop, textureBottomRight);
            shapeVertices[13] = new VertexPositionNormalTexture(btmRightFront, normalTop, textureTopLeft);
            shapeVertices[14] = new VertexPositionNormalTexture(btmLeftFront, normalTop, textureTopRight);
            shapeVertices[15] = new VertexPositionNormalTexture(topLeftFront, normalTop, textureBottomRight);
            shapeVertices[16] = new VertexPositionNormalTexture(topRightFront, normalTop, textureBottomLeft);
            shapeVertices[17] = new VertexPositionNormalTexture(btmRightFront, normalTop, textureTopLeft);

            // Bottom
            shapeVertices[18] = new VertexPositionNormalTexture(topLeftBack, normalBottom, textureTopRight);
            shapeVertices[19] = new VertexPositionNormalTexture(btmLeftBack, normalBottom, textureBottomRight);
            shapeVertices[20] = new VertexPositionNormalTexture(btmRightBack, normalBottom, textureBottomLeft);
            shapeVertices[21] = new VertexPositionNormalTexture(topLeftBack, normalBottom, textureTopRight);
            shapeVertices[22] = new VertexPositionNormalTexture(btmRightBack, normalBottom, textureBottomLeft);
            shapeVertices[23] = new VertexPositionNormalTexture(topRightBack, normalBottom, textureTopLeft);

            // Left
            shapeVertices[24] = new VertexPositionNormalTexture(topLeftFront, normalLeft, textureTopLeft);
            shapeVertices[25] = new VertexPositionNormalTexture(btmLeftBack, normalLeft, textureBottomRight);
            shapeVertices[26] = new VertexPositionNormalTexture(topLeftBack, normalLeft, textureBottomLeft);
            shapeVertices[27] = new VertexPositionNormalTexture(btmLeftFront, normalLeft, textureTopRight);
            shapeVertices[28] = new VertexPositionNormalTexture(btmLeftBack, normalLeft, textureBottomRight);
            shapeVertices[29] = new VertexPositionNormalTexture(topLeftFront, normalLeft, textureTopLeft);

            // Right
            shapeVertices[30] = new VertexPositionNormalTexture(topRightFront, normalRight, textureTopRight);
            shapeVertices[31] = new VertexPositionNormalTexture(topRightBack, normalRight, textureBottomRight);
            shapeVertices[32] = new VertexPositionNormalTexture(btmRightBack, normalRight, textureBottomLeft);
            shapeVertices[33] = new VertexPositionNormalTexture(btmRightFront, normalRight, textureTopLeft);
            shapeVertices[34] = new VertexPositionNormalTexture(topRightFront, normalRight, textureTopRight);
            shapeVertices[35] = new VertexPositionNormalTexture(btmRightBack, normalRight, textureBottomLeft);

            // The vertex count of 36 must match the array length, and SetData copies the whole
            // array to the GPU once.
            shapeBuffer = new VertexBuffer(device, typeof(VertexPositionNormalTexture), 36, BufferUsage.WriteOnly);
            shapeBuffer.SetData<VertexPositionNormalTexture>(shapeVertices);
        }

        public void RenderShape() {
            device.SetVertexBuffer(shapeBuffer);
            // Draws a triangle list starting at vertex 0, reading shapeTriangles times three
            // vertices, which is all 36.
            device.DrawPrimitives(PrimitiveType.TriangleList, 0, shapeTriangles);
        }

        #region IDisposable Members

        public void Dispose() {
            // Releases the GPU buffer, so RenderShape must not be called after Dispose.
            shapeBuffer.Dispose();
        }

        #endregion
    }
}
