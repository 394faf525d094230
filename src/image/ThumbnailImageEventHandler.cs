/*
 * Handler signature for thumbnail image events, carrying ThumbnailImageEventArgs.
 */
namespace SelraVex.image
{
    public delegate void ThumbnailImageEventHandler(object sender, ThumbnailImageEventArgs e);
}
