// Stands in for the callback interfaces of P.I. Engineering's PIEHid32Net.dll.
namespace PIEHid32Net
{
	public interface PIEDataHandler
	{
		void HandlePIEHidData(byte[] data, PIEDevice sourceDevice, int error);
	}

	public interface PIEErrorHandler
	{
		void HandlePIEHidError(PIEDevice sourceDevice, int error);
	}
}
