// Namespaces that some files import but take nothing from.

namespace Utilities.Android
{
}

namespace Types
{
}

namespace Targets.AR
{
}

namespace PrilaVexCore.Utilities
{
}

namespace TellaLix
{
}

namespace VELRIRA.Logic.Utility
{
}

namespace SolmeVioCore
{
}
