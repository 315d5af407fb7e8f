/*
 * Holds one export target: its pixel width and height, plus the suffix placed in the asset file
 * name. A Height of 0 makes SaveAssetImages render a fresh square Width pixels wide instead of
 * scaling a preview.
 */
using System;

namespace DrawW8AppGraphics
{
    class W8Image
    {
        int width;
        int height;
        string type;
        public W8Image(int Width, int Height, string Type)
        {
            this.Width = Width;
            this.Height = Height;
            this.Type = Type;
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
