// Stand-in for the phone's network information (Microsoft.Phone.Net.NetworkInformation): the network is always there, and src asks nothing of it.
namespace Microsoft.Phone.Net.NetworkInformation
{
    // The app names this namespace in its usings only (OnlineHelpPage).
    internal static class NamespaceAnchor { }
}
