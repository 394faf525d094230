/*
 * Carries one edge length, applied as both width and height by ImageViewer.ImageSizeChanged.
 */
using System;

namespace SelraVex.image
{
    public class ThumbnailImageEventArgs : EventArgs
    {
        public int Size;

        public ThumbnailImageEventArgs(int size)
        {
            this.Size = size;
        }
    }
}
