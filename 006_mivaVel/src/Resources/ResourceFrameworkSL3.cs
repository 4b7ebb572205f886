/*
 * Builds relative component URIs for resources in the shared mivaVel assembly, in a named assembly
 * or in the application itself. It also starts loading an image and calls a handler once the image
 * opens.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace mivaVel.Resources
{
    internal sealed class ResourceFrameworkSL3 : ResourceFrameworkBase
    {
        public override Uri GetSharedResourceUri(string resourcePath)
        {
            // For example, icons/a.png becomes /mivaVel;component/Resources/icons/a.png.
            return new Uri("/mivaVel;component/Resources/" + resourcePath, UriKind.Relative);
        }

        public override Uri GetAssemblyResourceUri(string assembly, string resourcePath)
        {
            return new Uri("/" + assembly + ";component/Resources/" + resourcePath, UriKind.Relative);
        }

        public override Uri GetLocalResourceUri(string resourcePath)
        {
            return new Uri("Resources/" + resourcePath, UriKind.Relative);
        }

        public override void LoadImageFromResource(Uri uri, EventHandler handler)
        {
            System.Windows.Media.Imaging.BitmapImage ovImage = new System.Windows.Media.Imaging.BitmapImage(uri);
            // CreateOptions None drops delayed creation, so the image starts loading now rather
            // than on first display. Only ImageOpened is subscribed, so the handler is not called
            // if loading fails.
            ovImage.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.None;
            ovImage.ImageOpened += new System.EventHandler<System.Windows.RoutedEventArgs>(handler);
        }
    }
}
