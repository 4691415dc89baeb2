// Namespaces that ModuleExtensions.cs and Modules.cs import but nothing of theirs uses (F# opens of modules that are not kept).
namespace FunctionalExtensions { }
namespace UlidExtensions { }
namespace Vallavan.Space { }
// The namespace Support/PackageCacheAgentSteps.ProcessDirectory.cs imports; nothing of it is used there.
namespace Basis { }
