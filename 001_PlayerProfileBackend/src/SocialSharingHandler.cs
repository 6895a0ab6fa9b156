/*
 * Shares a texture as an image named ScreenShot through EasyMobile's native sharing.
 */
using EasyMobile;
using UnityEngine;

public static class SocialSharingHandler
{
    public static void SharePicture(Texture2D textureToShare)
    {
        Sharing.ShareTexture2D(textureToShare, "ScreenShot", string.Empty, string.Empty);
    }
}
