using System.Runtime.InteropServices;

namespace DolbyDAX
{
  /// <summary>
  /// Properties occupy vtable slots in declaration order, just as methods do. Keep each property in
  /// its current position.
  /// </summary>
  [Guid("81042F98-ED3F-4210-832E-28BB56A98EEB")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDolbyDAXEndpointIntelligence
  {
    // Read property that returns the number of available endpoints
    int EndpointCount { get; }

    // Function to get endpoint friendly name and additional data
    void GetEndpointData(int nIndex, out string friendlyName, out uint formFactor, out bool offloaded,
                         out bool defaultDevice);

    // Read/Write property that controls and returns the currently selected endpoint
    int SelectedEndpoint { get; set; }

    // Read property that returns the number of available peripherals
    int PeripheralCount { get; }

    // Function to get peripheral data
    void GetPeripheralData(int index, out string brand, out string model, out byte[] deviceBitmap);

    // Function to select a peripheral for a given endpoint
    void SelectPeripheral(int endpointIndex, int periferalIndex);

    // Function to read out currently selected peripheral
    int GetSelectedPeripheral(int endpointIndex);

    // Function to select a peripheral for the currently active endpoint
    void SelectPeripheral(int peripheralIndex);
  }
}
