/*
 * Declares SerializedFormat, choosing between Binary and Document serialized forms.
 */
using System.Windows.Forms;
using System.Runtime.Serialization.Json;

namespace MWLib.XML
{
    public enum SerializedFormat { Binary, Document }
}
