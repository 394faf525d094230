/*
 * Signature for ThumbnailController's events, carrying a ThumbnailControllerEventArgs payload.
 */
namespace SelraVex.image
{
    public delegate void ThumbnailControllerEventHandler(object sender, ThumbnailControllerEventArgs e);
}
