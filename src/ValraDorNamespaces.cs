// The framework namespaces that the DRANETEC files import; their types live in the global namespace.
namespace ValraDor.ProjectG.ClientCore
{
}

namespace ValraDor.ProjectG.ClientApp
{
}
