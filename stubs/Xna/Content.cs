// Stand-in for the content pipeline of the XNA Framework 4.0 (see README.md): loads the
// textures from PNG files and the fonts from XNA's font description XML, under the program's folder.
using System;
using System.Drawing;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class ContentManager
    {
        public string RootDirectory { get; set; }

        /// <summary>Reads RootDirectory/assetName.png as a Texture2D or .spritefont as a SpriteFont.</summary>
        public T Load<T>(string assetName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, RootDirectory ?? "", assetName);
            try
            {
                if (typeof(T) == typeof(SpriteFont))
                {
                    var description = XDocument.Load(path + ".spritefont");
                    var font = new Font((string)description.Root.Element("Asset").Element("FontName"),
                        (float)description.Root.Element("Asset").Element("Size"));
                    return (T)(object)new SpriteFont { Font = font };
                }
                using (var image = Image.FromFile(path + ".png"))
                    return (T)(object)new Texture2D { Width = image.Width, Height = image.Height };
            }
            catch (Exception e) when (e is IOException || e is System.Xml.XmlException)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\".", e);
            }
        }
    }
}
