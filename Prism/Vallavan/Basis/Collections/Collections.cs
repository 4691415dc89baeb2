// The namespace that the file system's CompositeFileProvider and PhysicalFileProvider import; none of its members is used there yet.
namespace Vallavan.Basis.Collections
{
}
