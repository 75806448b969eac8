// Stand-in for the protocol-buffer libraries (protobuf-net's ProtoBuf, Google.ProtocolBuffers):
// an app file imports both namespaces but uses none of their types, so only the namespaces are kept.
namespace ProtoBuf
{
    static class NamespaceMarker
    {
    }
}

namespace Google.ProtocolBuffers
{
    static class NamespaceMarker
    {
    }
}
