// The game's own namespaces that scripts name in using lines while their classes live elsewhere.
namespace GameUtils
{
}

namespace Mogo.RPC
{
}

namespace ObjectPoolNS
{
}
