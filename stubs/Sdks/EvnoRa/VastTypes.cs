// Stand-in for the EvnoRa SDK's VAST element types that src/EvnoRa/VASTDatatype.cs names but doesn't hold. Their
// VAST content would reference the element classes in src, so they are kept empty: nothing reads them.
namespace EvnoRa
{
    public class Wrapper
    {
    }

    public class Creative
    {
    }

    public class MediaFile
    {
    }

    public class Companion
    {
    }
}
