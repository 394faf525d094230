/*
 * A FlowLayoutPanel that also holds a reference to an ImageViewer through ActualImgViewer, which
 * is a plain get/set with no side effects.
 */
using System;
using System.Windows.Forms;

namespace SelraVex.image
{
    public class ThumbnailFlowLayoutPanel : FlowLayoutPanel
    {
        private ImageViewer m_ActualImgViewer;

        public ImageViewer ActualImgViewer
        {
            get
            {
                return m_ActualImgViewer;
            }
            set
            {
                m_ActualImgViewer = value;
            }
        }
    }
}
