/*
 * Exposes three thumbnail events, for start, add and end, all typed by
 * ThumbnailControllerEventHandler.
 */
using System;

namespace SelraVex.image
{
    public class ThumbnailController
    {
        public event ThumbnailControllerEventHandler OnStart;
        public event ThumbnailControllerEventHandler OnAdd;
        public event ThumbnailControllerEventHandler OnEnd;
    }
}
