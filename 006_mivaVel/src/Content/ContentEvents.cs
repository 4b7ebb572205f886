/*
 * Declares the handler delegates for content events and content progress events.
 */
using System.Windows;

namespace mivaVel.Content
{
    public delegate void ContentEventHandler(object sender, ContentEventArgs e);

    public delegate void ContentProgressEventHandler(object sender, ContentProgressEventArgs e);
}
