// The namespace that 010's CompositeFileProvider and PhysicalFileProvider import; none of its members is used there yet.
namespace Vallavan.Basis.Collections
{
}
