// Stand-in for the Office core interop's MsoEncoding (Microsoft.Office.Core), part of Microsoft Office,
// a host program that is not part of these sources. It holds only the member WordPublishRepository uses;
// on Windows with Office installed, the real interop assembly takes its place.
namespace Microsoft.Office.Core
{
    /// <summary>
    /// Text encodings of Office documents (code page numbers).
    /// </summary>
    public enum MsoEncoding
    {
        /// <summary>
        /// Western European (Windows), code page 1252.
        /// </summary>
        msoEncodingWestern = 1252
    }
}
