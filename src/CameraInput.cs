/*
 * Mouse-look free camera. The constructor parks the mouse at the window centre. Each Update turns
 * the pointer's offset from that centre into pitch and yaw, puts the pointer back at the centre,
 * moves the position with the W, A, S, D, Q and E keys, and rebuilds View. View keeps its default
 * value until Update has run once.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Minesweeper3D
{
    class CameraInput
    {
        public Matrix View;
        private Vector3 position;
        private Vector2 angle;
        private float delta;
        private Point center;
        float speed = 50;
        float turnSpeed = 2;

        public CameraInput(Vector3 InitialPosition, Game g)
        {
            position = InitialPosition;
            // ClientBounds is in screen coordinates; the mouse works in the window's own.
            center = new Point(g.Window.ClientBounds.Width / 2, g.Window.ClientBounds.Height / 2);
            angle.X = 0;
            // Yaw starts at a half turn and pitch starts level.
            angle.Y = MathHelper.Pi;
            Mouse.SetPosition(center.X, center.Y);
            delta = 0;
        }

        public void Update(GameTime gameTime)
        {
            // Seconds since the last frame, so movement runs at speed units per second whatever
            // the frame rate.
            delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            var keyState = Keyboard.GetState();
            var mouseState = Mouse.GetState();
            //Degree stuff from sample
            angle.X += MathHelper.ToRadians((mouseState.Y - center.Y) * turnSpeed * .1f);
            // Pitch is clamped to a quarter turn up or down, so the view cannot flip over the top.
            if (angle.X > MathHelper.PiOver2) angle.X = MathHelper.PiOver2;
            if (angle.X < -MathHelper.PiOver2) angle.X = -MathHelper.PiOver2;
            // Each pixel of offset adds turnSpeed*0.1 degrees. With turnSpeed 2, a 10-pixel move
            // turns 2 degrees.
            angle.Y += MathHelper.ToRadians((mouseState.X - center.X) * turnSpeed * .1f);

            // Re-centring makes the next offset relative to this frame; without it the camera
            // would keep turning while the pointer sat off-centre.
            Mouse.SetPosition(center.X, center.Y);

            // Forward follows yaw in X and Z, takes the sine of pitch as its height and is then
            // normalised. Right stays level and follows yaw only.
            var forward = Vector3.Normalize(new Vector3((float)Math.Sin(-angle.Y), (float)(Math.Sin(angle.X)), (float)Math.Cos(-angle.Y)));
            var right = Vector3.Normalize(new Vector3((float)Math.Cos(angle.Y), 0, (float)Math.Sin(angle.Y)));

            if (keyState.IsKeyDown(Keys.W))
                position -= forward * speed * delta;
            if (keyState.IsKeyDown(Keys.S))
                position += forward * speed * delta;
            if (keyState.IsKeyDown(Keys.A))
                position -= right * speed * delta;
            if (keyState.IsKeyDown(Keys.D))
                position += right * speed * delta;
            // Q and E move straight down and up in world space, whatever the facing.
            if (keyState.IsKeyDown(Keys.Q))
                position += Vector3.Down * speed * delta;
            if (keyState.IsKeyDown(Keys.E))
                position += Vector3.Up * speed * delta;
            // The translation comes first and then yaw and pitch, so the world is moved to the
            // camera before it is rotated.
            View = Matrix.Identity;
            View *= Matrix.CreateTranslation(-position);
            View *= Matrix.CreateRotationY(angle.Y);
            View *= Matrix.CreateRotationX(angle.X);
        }
    }
}
